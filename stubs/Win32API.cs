// Stand-in for Windows' winmm.dll PlaySound, which this machine lacks (and it has no sound device):
// it plays nothing and only keeps the name of the sound asked for until a null name stops it.
using System;

namespace CommonLib
{
    public static class Win32API
    {
        [Flags]
        public enum PlaySoundFlags { SND_SYNC = 0x0000 }

        /// <summary>
        /// 재생 중인 소리 (null: 멈춤)
        /// </summary>
        public static string m_strPlayingSound;

        public static bool PlaySound(string strSound, IntPtr hModule, PlaySoundFlags nFlags)
        {
            m_strPlayingSound = strSound;
            return true;
        }
    }
}
