/*
 * Fills a prize wheel panel and spins an arrow to a random slot. OnOpened sets slot i's icon and
 * count from AllTemplateList[i], and UpdateUI shows 1 or 0 uses. Start picks an entry from
 * AllIndexList and hands LunPanRoller a target angle. Its onFinished callback grants and saves the
 * reward, re-enables the back button and refreshes the count.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Jalledex
{
public class UILunpan : UIScriptBehaviour
{
public static void Open()
{
UIPanelItem item = new UIPanelItem ();
item.isModal = false;
item.hideBelowUI = false;
Utility.PushUI<UILunpan> ("UI/Lunpan.prefab", item);
}

public override IEnumerator OnOpened ()
{
// 显示可能会触发的物品.
var lunPan = Util.GetChildRecursion (item.panel, "LunPanPanel");
// Assumes LunPanPanel has at least as many children as there are templates; GetChild fails
// otherwise.
for (var i = 0; i < Account.Instance .lunpan.AllTemplateList.Count; i++) {
var tpl = Account.Instance .lunpan.AllTemplateList [i];
var child = lunPan.transform.GetChild (i).gameObject;

// 物品图片.
child.GetChildRecursion ("ItemIcon").GetOrAddComponent<Image> ().sprite = tpl.icon;
// 物品的数量.
child.GetChildRecursion ("ItemNumber").GetComponent<Text> ().text = "x" + tpl.GetCount ();

}
UpdateUI ();
return null;
}

void UpdateUI ()
{
var timesText = Util.GetChildRecursion (item.panel, "Times").GetComponent<Text> ();
// Displays only 0 or 1, because CanUseLunpan is a yes/no check.
int iCanUse = Account.Instance.lunpan.CanUseLunpan () ? 1 : 0;
timesText.text = "" + iCanUse;
}

void OnExitClicked (EventTrigger trigger, UnityEngine.EventSystems.PointerEventData data)
{
Singleton<UIPanelManager>.Instance.PopUI (item.panel);

}

void OnStartClicked (EventTrigger trigger, UnityEngine.EventSystems.PointerEventData data)
{
// 不能开始.
if (!Account.Instance .lunpan.CanUseLunpan ()) {
return;
}
// 运动过程中goBack按钮不能点击
var btn_goback = Util.GetChildRecursion (item.panel, "Button_Back");
var btn_comp = btn_goback.GetComponent<Button> ();
// The back button is disabled here and re-enabled only in onFinished.
btn_comp.enabled = false;

// 随机生成一个结果.
var arrowIndex = Account.Instance.lunpan.AllIndexList [Random.Range (0, Account.Instance .lunpan.AllIndexList.Count)];

var obj = Util.GetChildRecursion (item.panel, "Arrow");

// 开始旋转到那里.
var roller = obj.GetComponent<LunPanRoller> ();
// Each slot spans 30 degrees and the arrow aims at the slot's middle: index 1 gives 15 and index 3
// gives 75.
int endTarget = arrowIndex * 30 - 15;

roller.destAngle = endTarget;
roller.enabled = true;
roller.onFinished = delegate() {
// Wheel indices are 1-based, so index 3 maps to list entry 2.
var tpl = Account.Instance.lunpan.AllTemplateList[arrowIndex - 1];
UIGetReward.Open(tpl);
Account.Instance .lunpan.OpenReward(tpl);
Account.SaveGame();
var btn_back = Util.GetChildRecursion (item.panel, "Button_Back");
var btn_com = btn_back.GetComponent<Button> ();
btn_com.enabled = true;
// 更新次数.
UpdateUI ();
};
}

/// <summary>
/// Keys are the child object names whose clicks route to each handler.
/// </summary>
public override System.Collections.Generic.Dictionary<string, EventTrigger.PointerHandler > GetClickedHandlers ()
{
System.Collections.Generic.Dictionary<string, EventTrigger.PointerHandler > handlers = new System.Collections.Generic.Dictionary<string, EventTrigger.PointerHandler > ();
handlers.Add ("Button_Back", OnExitClicked);
handlers.Add ("Start", OnStartClicked);

return handlers;
}
}
}
