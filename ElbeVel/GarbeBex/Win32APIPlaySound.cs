using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.IO;
using System.Resources;

namespace GarbeBex
{
    class Win32APIPlaySound
    {
        [DllImport("winmm.dll", SetLastError = true)]
        private static extern bool PlaySound(String pszSound, IntPtr hMod, SoundFlags sf);

        /// <summary>
        /// Some values share bits. SND_RESOURCE includes SND_MEMORY's 0x4, and SND_ALIAS_ID
        /// includes SND_ALIAS's bit. Test them by full value, not single bits.
        /// </summary>
        [Flags]
        public enum SoundFlags : int
        {
            SND_SYNC = 0x0000,      //play synchronously (default)
            SND_ASYNC = 0x0001,     //play asynchronously
            SND_NODEFAULT = 0x0002, //silence (!default) if sound not found
            SND_MEMORY = 0x0004,    //pszSound points to a memory file
            SND_LOOP = 0x0008,      //loop the sound until next sndPlaySound
            SND_NOSTOP = 0x0010,    //don't stop any currently playing sound
            SND_NOWAIT = 0x00002000, //don't wait if the driver is busy
            SND_ALIAS = 0x00010000, //name is a registry alias
            SND_ALIAS_ID = 0x00110000, //alias is a predefined ID
            SND_FILENAME = 0x00020000, //name is file name
            SND_RESOURCE = 0x00040004  //name is resource name or atom
        }

        /// <summary>
        /// Starts playback and returns at once because of SND_ASYNC. A missing file throws
        /// FileNotFoundException before any native call.
        /// </summary>
        public static void PlaySoundFromFileAsync(string file) 
        {
            if(!File.Exists(file)) 
            { 
                throw new FileNotFoundException(); 
            } 
            
            try 
            { 
                // SND_FILENAME makes the string a path, not a registry alias.
                if (!PlaySound(file, System.IntPtr.Zero, SoundFlags.SND_ASYNC | SoundFlags.SND_FILENAME))
                    throw new Win32Exception();
            } 
            catch(Exception ex) 
            { 
                // Reads the error code recorded because SetLastError is true on the import.
                int res = Marshal.GetLastWin32Error(); 
                throw new Exception("PlaySoundFromFileAsync - Could not play file '" + file + "' (" + res + ")", ex); 
            } 
        } 
   }
}
