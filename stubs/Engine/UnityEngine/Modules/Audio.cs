// Stand-in for UnityEngine (Audio module): sources and listeners hold their state; nothing is heard.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        internal bool playing;

        public void Play()
        {
            playing = true;
        }
    }

    public class AudioListener : Behaviour
    {
    }
}
