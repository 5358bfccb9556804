// Stand-in for Game Framework's sound playing parameters, written for this project.
namespace GameFramework.Sound
{
    public sealed class PlaySoundParams
    {
        internal PlaySoundParams()
        {
        }

        public float FadeInSeconds
        {
            get;
            set;
        }

        public bool Loop
        {
            get;
            set;
        }

        public static PlaySoundParams Create()
        {
            return new PlaySoundParams();
        }
    }
}
