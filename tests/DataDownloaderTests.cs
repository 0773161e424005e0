/*
 * Tests that DataDownloader.Setup fetches each configured data URL into the json-<language> folder
 * of its language and deletes the older files there only once every URL of that language has been
 * saved. They use the local HTTP server of TestProject, which records each requested path, and a
 * registry value that marks the machine as a demo. On a demo machine no request is made.
 */
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

public class DataDownloaderTests
{
    /// <summary>
    /// Names are sorted so that the assertions do not depend on the order in which the file system
    /// lists them.
    /// </summary>
    private static string[] FileNames(string pFolder)
    {
        return Directory.GetFiles(pFolder).Select(Path.GetFileName).OrderBy(lName => lName).ToArray();
    }

    [Fact]
    public void SetupSavesEachUrlOfFrenchThenOfEachOtherLanguageAndDeletesOlderFiles()
    {
        // Served bodies are sent as written, single quotes included, so the saved files are
        // compared against these exact strings.
        TestProject.Served["/fr0.json"] = "{'menu': 0}";
        TestProject.Served["/fr1.json"] = "{'menu': 1}";
        TestProject.Served["/en0.json"] = "{'menu': 2}";
        TestProject.Configure("{'languages': ['en', 'fr'], 'data_urls_fr': ['" + TestProject.ServerUrl + "fr0.json', '" + TestProject.ServerUrl + "fr1.json'], " +
            "'data_urls_en': ['" + TestProject.ServerUrl + "en0.json']}");
        string lFrench = TestProject.WriteData("fr");
        // An older-dated file that Setup must remove once the new files are saved.
        File.WriteAllText(Path.Combine(lFrench, "20200101_data_0.json"), "{}");
        string lEnglish = TestProject.WriteData("en");
        // Clears the requests left by earlier tests, so that only this Setup's requests are
        // counted.
        TestProject.Requested.Clear();

        TestProject.Run(DataDownloader.Setup());

        Assert.Equal(new[] { "/fr0.json", "/fr1.json", "/en0.json" }, TestProject.Requested);
        // The URL at index i of a language's list is saved as <today>_data_i.json, and the
        // 20200101 file is gone.
        Assert.Equal(new[] { TestProject.Today + "_data_0.json", TestProject.Today + "_data_1.json" }, FileNames(lFrench));
        Assert.Equal("{'menu': 1}", File.ReadAllText(Path.Combine(lFrench, TestProject.Today + "_data_1.json")));
        Assert.Equal("{'menu': 2}", File.ReadAllText(Path.Combine(lEnglish, TestProject.Today + "_data_0.json")));
    }

    [Fact]
    public void ADemoMachineWithFilesAndAFailedRequestKeepOlderFilesUntilEveryUrlIsDownloaded()
    {
        TestProject.Served["/other.json"] = "{'menu': 3}";
        TestProject.Configure("{'languages': ['fr'], 'data_urls_fr': ['" + TestProject.ServerUrl + "missing.json', '" + TestProject.ServerUrl + "other.json']}");
        string lFolder = TestProject.WriteData("fr");
        File.WriteAllText(Path.Combine(lFolder, "20200101_data_0.json"), "{}");
        TestProject.Requested.Clear();
        try
        {
            // Sets IsDemo in the current user's registry. With it, Setup makes no request and
            // leaves the existing file in place.
            Registry.CurrentUser.CreateSubKey("Software\\Evlarel\\Pritetro").SetValue("IsDemo", "1");
            TestProject.Run(DataDownloader.Setup());
            Assert.Empty(TestProject.Requested);
            Assert.Equal(new[] { "20200101_data_0.json" }, FileNames(lFolder));
        }
        finally
        {
            // Runs even when an assertion fails, so later runs do not see the demo flag. Passing
            // false means no exception is thrown if the key is absent.
            Registry.CurrentUser.DeleteSubKeyTree("Software\\Evlarel", false);
        }

        string lLog = TestProject.Capture(() => TestProject.Run(DataDownloader.Setup()));
        Assert.Equal(new[] { "/missing.json", "/other.json" }, TestProject.Requested);
        // A 404 is logged in French with the failing URL, and the remaining URLs are still
        // requested.
        Assert.Contains("erreur lors du chargement du fichier de données " + TestProject.ServerUrl + "missing.json", lLog);
        // With one URL failing, the old file stays beside the new _data_1 file, and no file is
        // written for the failed index.
        Assert.Equal(new[] { "20200101_data_0.json", TestProject.Today + "_data_1.json" }, FileNames(lFolder));

        TestProject.Served["/missing.json"] = "{'menu': 4}";
        TestProject.Run(DataDownloader.Setup());
        // Once both URLs succeed, the old-dated file is deleted.
        Assert.Equal(new[] { TestProject.Today + "_data_0.json", TestProject.Today + "_data_1.json" }, FileNames(lFolder));
    }
}
