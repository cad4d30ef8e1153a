/*
 * Keeps an item on each of its child spawn points. It registers with the scene on Awake, and
 * Initiation fills every child with the prefab for itemType, picking a scene item type per child
 * when randomItemType is set. When a pickup is taken, Refresh waits refreshTime on a Scene
 * coroutine and spawns a new item under the same point, with a freshly rolled type if enabled.
 */
using UnityEngine;
using System.Collections;

namespace Jalledex
{
    public class ItemTriggerGroup : MonoBehaviour,SceneNode
    {
        public bool randomItemType = false;

        public ItemType itemType = ItemType.None;

        public float refreshTime = 2.0f;

        private void Awake()
        {
            Scene.Instance.sceneNodeList.Add(this);
        }

        public void Refresh(Transform point)
        {     
            if(randomItemType)
            {
                // Refills roll with GenerateRandomItemType while Initiation uses
                // GenerateSceneItemType; the roll overwrites the field, so itemType holds the last
                // result.
                itemType = ItemTypeTool.GenerateRandomItemType() ;
            }
            // The coroutine runs on Scene, so it keeps going even if this group is disabled.
            Scene.Instance.StartCoroutine(WaitAndRefresh(itemType, point, refreshTime));
        }

        /// <summary>
        /// The item type is passed in, so the spawn uses the value at Refresh time even if the
        /// field changes during the wait.
        /// </summary>
        private IEnumerator WaitAndRefresh(ItemType itemType, Transform point, float waitTime)
        {
           yield return new WaitForSeconds(waitTime);
            GameObject itemObject = BasePool<GameObjectPool,GameObject>.Instantiate(Singleton<GameAssetMgr>.Instance.gameConfig.items[(int)itemType], Vector3.zero, Quaternion.identity);
            // With worldPositionStays false the item sits at the point's own origin.
            itemObject.transform.SetParent(point, false);
        }
        public IEnumerator LoadResource()
        {
            return null;
        }
        public void Initiation()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                if (randomItemType)
                {
                    itemType = ItemTypeTool.GenerateSceneItemType();
                }
                GameObject itemObject = BasePool<GameObjectPool, GameObject>.Instantiate(Singleton<GameAssetMgr>.Instance.gameConfig.items[(int)itemType], Vector3.zero, Quaternion.identity);
                itemObject.transform.SetParent(transform.GetChild(i), false);
            }
        }

        public void Finalization()
        {

        }
        
        public void GameStart()
        {
        }
    }
}
