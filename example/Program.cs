/*
 * Lists the embedded resource names, prints the text of note.txt, the icon's size and the wav
 * stream's length, then saves beep.wav to the path given as the first argument, plays it once,
 * then looped, and stops it.
 */
using System;
using System.IO;
using ImagesAndSounds.ImagesAndSounds;

// Shows each job of EmbeddedResources on this program's own embedded files.
class Program
{
    static void Main(string[] args)
    {
        Console.WriteLine("Resources: " + string.Join(", ", EmbeddedResources.FileList().ToArray()));
        Console.Write("note.txt: " + EmbeddedResources.readTextFileFromEmbeddedResources("note.txt"));
        Console.WriteLine("app.ico size: " + EmbeddedResources.GetIconByResourceName("app.ico").Size);
        using (Stream stream = EmbeddedResources.GetImageByResourceName("beep.wav"))
        {
            Console.WriteLine("beep.wav stream length: " + stream.Length);
        }
        EmbeddedResources.SaveEmbeddedResourcesFile("beep.wav", args[0]);
        Console.WriteLine("Saved beep.wav to " + args[0]);
        EmbeddedResources.PlayWavFileFromResource("beep.wav");
        // Passing true asks for looped play, and the StopAudio call that follows ends it.
        EmbeddedResources.PlayWavFileFromResource("beep.wav", true);
        EmbeddedResources.StopAudio();
    }
}
