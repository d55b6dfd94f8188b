/*
 * Reads resources embedded in the running assembly, naming each as the assembly's simple name, a
 * dot and the caller's resource name. Resources come back as a stream, an Icon, text or a copy
 * written to disk. A WAV resource can also be played through winmm's PlaySound from an in-memory
 * buffer. FileList relies on GetNames to set nameSpaceLength before it strips that prefix.
 * Playback keeps one pinned buffer in the static soundBuffer field. Each new sound replaces that
 * buffer, and StopAudio releases it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Reflection;

namespace ImagesAndSounds.ImagesAndSounds
{
    public class EmbeddedResources
    {
        /// <summary>
        /// Holds the length of the assembly name plus one for the dot, and only GetNames sets it.
        /// For an assembly named "App" it is 4, so "App.logo.png" trims to "logo.png".
        /// </summary>
        private static int nameSpaceLength;
        /// <summary>
        /// These are PlaySound flags. ASYNC returns at once, MEMORY treats the data as a WAV image
        /// in memory, and LOOP repeats until another call stops it.
        /// </summary>
        public const int SND_ASYNC = 1;
        public const int SND_MEMORY = 4;
        public const int SND_LOOP = 8;

        [DllImport("Winmm.dll", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern bool PlaySound(byte[] data, IntPtr hMod, int dwFlags);

        private static string nameSp = "";

        // The buffer of the sound that plays, pinned until the next sound or StopAudio, because
        // asynchronous playback goes on reading it after PlaySound returns.
        private static GCHandle soundBuffer;

        /// <summary>
        /// Besides returning the manifest names, this refreshes nameSp and nameSpaceLength as a
        /// side effect, so it must run before any prefix is trimmed.
        /// </summary>
        private static string[] GetNames()
        {
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            nameSp = executingAssembly.GetName().Name.ToString();
            nameSpaceLength = checked(nameSp.Length + 1);
            return executingAssembly.GetManifestResourceNames();
        }

        /// <summary>
        /// Returns null when the resource is absent or the lookup throws. The caller owns the
        /// returned stream and must close it.
        /// </summary>
        public static Stream GetImageByResourceName(string resourceName)
        {
            Stream result;
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            string assemblyName = executingAssembly.GetName().Name.ToString();
            try
            {
                result = executingAssembly.GetManifestResourceStream(assemblyName + "." + resourceName);
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                result = null;
                ProjectData.ClearProjectError();
            }
            return result;
        }

        /// <summary>
        /// Any exception while loading, such as a missing resource or data that is not an icon, is
        /// swallowed and yields null.
        /// </summary>
        public static Icon GetIconByResourceName(string resourceName)
        {
            Icon result;
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            string assemblyName = executingAssembly.GetName().Name.ToString();
            try
            {
                Stream manifestResourceStream = executingAssembly.GetManifestResourceStream(assemblyName + "." + resourceName);
                result = new Icon(manifestResourceStream);
                manifestResourceStream.Close();
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                result = null;
                ProjectData.ClearProjectError();
            }
            return result;
        }

        /// <summary>
        /// Assumes every manifest name starts with the assembly-name prefix. A shorter name makes
        /// Remove throw, and nothing here catches that.
        /// </summary>
        public static ArrayList FileList()
        {
            ArrayList arrayList = new ArrayList();
            string[] names = GetNames();
            for (int i = 0; i < names.Length; i++)
            {
                string name = names[i];
                name = Strings.Trim(name.Remove(0, nameSpaceLength));
                arrayList.Add(name);
            }
            return arrayList;
        }

        /// <summary>
        /// Copies the resource one byte at a time. The method always returns null, and any failure
        /// is reported in a message box instead of being thrown.
        /// </summary>
        public static object SaveEmbeddedResourcesFile(string fileToGetFromAssembly, string LocationTosavefileTo)
        {
            object result = null;
            FileStream fileStream = null;
            try
            {
                Assembly executingAssembly = Assembly.GetExecutingAssembly();
                string assemblyName = executingAssembly.GetName().Name.ToString();
                Stream manifestResourceStream = executingAssembly.GetManifestResourceStream(assemblyName + "." + fileToGetFromAssembly);
                fileStream = new FileStream(LocationTosavefileTo, FileMode.Create);
                // The checked cast throws OverflowException for a resource longer than
                // int.MaxValue bytes. The catch block handles that like any other failure.
                int length = checked((int)manifestResourceStream.Length);
                for (int i = 1; i <= length; i++)
                {
                    // The loop runs exactly Length times, so ReadByte never returns -1 here and
                    // the checked byte cast cannot overflow.
                    fileStream.WriteByte(checked((byte)manifestResourceStream.ReadByte()));
                }
                fileStream.Close();
                manifestResourceStream.Close();
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                // A failed copy leaves neither an open handle nor a partial file behind.
                if (fileStream != null)
                {
                    fileStream.Close();
                    File.Delete(LocationTosavefileTo);
                }
                Interaction.MsgBox(ex.Message.ToString(), MsgBoxStyle.OkOnly, null);
                ProjectData.ClearProjectError();
            }
            return result;
        }

        /// <summary>
        /// Returns null when the resource is not found. StreamReader decodes as UTF-8 unless a byte
        /// order mark says otherwise.
        /// </summary>
        public static string readTextFileFromEmbeddedResources(string filename)
        {
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            string result = null;
            string assemblyName = executingAssembly.GetName().Name.ToString();
            Stream manifestResourceStream = executingAssembly.GetManifestResourceStream(assemblyName + "." + filename);
            if (manifestResourceStream != null)
            {
                StreamReader streamReader = new StreamReader(manifestResourceStream);
                result = streamReader.ReadToEnd();
                streamReader.Close();
            }

            return result;
        }

        public static void PlayWavFileFromResource(string filename, bool loopAudio = false)
        {
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            string assemblyName = executingAssembly.GetName().Name.ToString();
            Stream manifestResourceStream = executingAssembly.GetManifestResourceStream(assemblyName + "." + filename);
            if (manifestResourceStream != null)
            {
                // The array is one byte longer than the resource, so that final byte stays zero.
                byte[] sound = new byte[(checked((int)manifestResourceStream.Length) + 1)];
                manifestResourceStream.Read(sound, 0, checked((int)manifestResourceStream.Length));
                manifestResourceStream.Close();
                // The old handle is kept until PlaySound has switched to the new buffer, so the
                // old one is never freed while still in use.
                GCHandle previous = soundBuffer;
                soundBuffer = GCHandle.Alloc(sound, GCHandleType.Pinned);
                if (loopAudio)
                {
                    PlaySound(sound, IntPtr.Zero, SND_ASYNC | SND_MEMORY | SND_LOOP);
                }
                else
                {
                    PlaySound(sound, IntPtr.Zero, SND_ASYNC | SND_MEMORY);
                }
                // The new sound has replaced the previous one, whose buffer is no longer read.
                if (previous.IsAllocated)
                {
                    previous.Free();
                }
            }
        }

        public static void StopAudio()
        {
            // Passing null data stops whatever sound is playing. Only after that is the buffer
            // unpinned, so winmm never reads memory the collector may move.
            PlaySound(null, IntPtr.Zero, SND_ASYNC | SND_MEMORY);
            if (soundBuffer.IsAllocated)
            {
                soundBuffer.Free();
            }
        }
    }
}
