/*
 * Checks each EmbeddedResources call against sample files read from the test's base directory:
 * listing names, reading streams, icons and text, saving to disk, and playing or stopping sound. A
 * missing name must give null, or for playing, no sound call at all. Sound tests point WINMM_LOG
 * at a fresh temporary file and compare the lines written there.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ImagesAndSounds.ImagesAndSounds;
using Xunit;

// One class, so that the tests that set WINMM_LOG never run at the same time.
public class EmbeddedResourcesTests
{
    /// <summary>
    /// The bytes read here are what the embedded copies must equal.
    /// </summary>
    static byte[] Sample(string name)
    {
        return File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name));
    }

    // Runs a sound call with the Winmm stand-in writing to a new log, and returns the log's lines.
    static string[] SoundLog(Action call)
    {
        // GetTempFileName creates an empty file, so a call that logs nothing gives an empty array
        // instead of a missing-file error.
        string log = Path.GetTempFileName();
        Environment.SetEnvironmentVariable("WINMM_LOG", log);
        call();
        return File.ReadAllLines(log);
    }

    [Fact]
    public void FileList_GivesNamesWithoutAssemblyPrefix()
    {
        // Sorting makes the comparison independent of the order FileList returns.
        string[] names = EmbeddedResources.FileList().Cast<string>().OrderBy(n => n).ToArray();
        Assert.Equal(new[] { "app.ico", "beep.wav", "note.txt" }, names);
    }

    [Fact]
    public void GetImageByResourceName_GivesResourceBytes_NullWhenMissing()
    {
        using (Stream stream = EmbeddedResources.GetImageByResourceName("beep.wav"))
        {
            MemoryStream copy = new MemoryStream();
            stream.CopyTo(copy);
            Assert.Equal(Sample("beep.wav"), copy.ToArray());
        }
        Assert.Null(EmbeddedResources.GetImageByResourceName("missing.wav"));
    }

    [Fact]
    public void GetIconByResourceName_GivesIcon_NullWhenMissing()
    {
        Assert.Equal(new System.Drawing.Size(16, 16), EmbeddedResources.GetIconByResourceName("app.ico").Size);
        Assert.Null(EmbeddedResources.GetIconByResourceName("missing.ico"));
    }

    [Fact]
    public void SaveEmbeddedResourcesFile_ReplacesFile_ShowsMessageWhenMissing()
    {
        // The message box is modal: the timer ticks inside its loop and closes it.
        int closed = 0;
        Timer timer = new Timer { Interval = 300 };
        timer.Tick += (sender, e) =>
        {
            // ToArray copies the open forms first, because closing a form changes
            // Application.OpenForms while it is being enumerated.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                form.Close();
                closed++;
            }
        };
        timer.Start();
        string path = Path.GetTempFileName();
        // The 5000 zero bytes fill the file first, so the comparison below shows the save replaced
        // its content instead of leaving any behind.
        File.WriteAllBytes(path, new byte[5000]);
        Assert.Null(EmbeddedResources.SaveEmbeddedResourcesFile("beep.wav", path));
        Assert.Equal(Sample("beep.wav"), File.ReadAllBytes(path));
        // No form was closed, so the successful save showed no message box.
        Assert.Equal(0, closed);

        // A missing resource also returns null but opens a modal message box; this call returns
        // only after the timer closes it, which is why closed is 1 afterwards.
        Assert.Null(EmbeddedResources.SaveEmbeddedResourcesFile("missing.wav", path + ".missing"));
        timer.Stop();
        Assert.Equal(1, closed);
    }

    [Fact]
    public void ReadTextFileFromEmbeddedResources_GivesText_NullWhenMissing()
    {
        Assert.Equal(System.Text.Encoding.UTF8.GetString(Sample("note.txt")),
            EmbeddedResources.readTextFileFromEmbeddedResources("note.txt"));
        Assert.Null(EmbeddedResources.readTextFileFromEmbeddedResources("missing.txt"));
    }

    [Fact]
    public void PlayWavFileFromResource_PlaysOnceOrLooped_NothingWhenMissing()
    {
        // The expected log line carries the sample's byte length, so the whole resource must reach
        // the play call.
        string length = Sample("beep.wav").Length.ToString();
        Assert.Equal(new[] { "play " + length + " bytes, flags 5" },
            SoundLog(() => EmbeddedResources.PlayWavFileFromResource("beep.wav")));
        Assert.Equal(new[] { "play " + length + " bytes, flags 13" },
            SoundLog(() => EmbeddedResources.PlayWavFileFromResource("beep.wav", true)));
        // An empty log means no play call was made for a missing resource.
        Assert.Empty(SoundLog(() => EmbeddedResources.PlayWavFileFromResource("missing.wav")));
    }

    [Fact]
    public void StopAudio_StopsTheSound()
    {
        Assert.Equal(new[] { "stop" }, SoundLog(EmbeddedResources.StopAudio));
        // Collections while the sound plays must neither move nor free the buffer it plays from.
        string[] log = SoundLog(() =>
        {
            EmbeddedResources.PlayWavFileFromResource("beep.wav", true);
            // 3000 allocations of 4096 bytes, with GC.Collect at i = 0, 1000 and 2000, keep the
            // collector busy while the looped sound plays.
            for (int i = 0; i < 3000; i++)
            {
                GC.KeepAlive(new byte[4096]);
                if (i % 1000 == 0)
                {
                    GC.Collect();
                }
            }
            EmbeddedResources.StopAudio();
        });
        // Only the last line is checked, because the play call logs its own line first.
        Assert.Equal("stop", log.Last());
    }
}
