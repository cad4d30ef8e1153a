/*
 * On enable, plays clip through SoundManager, either as music or as an effect. On disable, it
 * stops only the effect source it kept.
 */
using UnityEngine;
namespace Jalledex {
    public class PlayAudioClip : Jalledex.Behaviour
    {
        public AudioClip clip;
        public bool isMusic = true;
        public bool isLoop = true;

        AudioSource source;

        void OnEnable()
        {
            if (clip == null)
            {
                return;
            }
            if (isMusic)
            {
                // The music call's result is not kept, so disabling this component does not stop
                // the music.
                Singleton<SoundManager>.Instance.PlayMusic(clip, isLoop);
            }
            else
            {
                source = Singleton<SoundManager>.Instance.PlayEffect(clip, isLoop);
            }
        }

        void OnDisable()
        {
            if (source != null)
            {
                Singleton<SoundManager>.Instance.StopEffect(source);
            }
        }
    }
}
