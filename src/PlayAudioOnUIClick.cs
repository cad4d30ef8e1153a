/*
 * Plays clip once, not looping, as a SoundManager effect each time the base class reports a
 * pointer click.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalledex {
    [DisallowMultipleComponent]
    public class PlayAudioOnUIClick : OnClickedEventTrigger
    {
        public AudioClip clip;

        public override void OnPointerClicked(PointerEventData eventData)
        {
            if (clip != null)
            {
                Singleton<SoundManager>.Instance.PlayEffect(clip, false);
            }
        }
    }
}
