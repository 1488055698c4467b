/*
 * Runs the example program under mono in a new temporary folder with a chosen config, then checks
 * its combined output for the shipped config, a renamed default provider and an empty config. The
 * last test works on the provider collection directly, without starting a process.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Web.UI;
using Xunit;

public class ViewStateTests
{
  private static readonly string _binFolder = AppDomain.CurrentDomain.BaseDirectory;

  /// <summary>
  /// Mono reads only the entry program's .config, so each configuration runs the example in a
  /// fresh folder of its own and returns what it printed.
  /// </summary>
  private static string RunExample(string config, string arguments)
  {
    // A random folder name gives each run its own Example.exe.config, so tests never read one
    // another's configuration.
    string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    Directory.CreateDirectory(folder);
    foreach(string file in new string[] { "Example.exe", "ViewState.dll" })
      File.Copy(Path.Combine(_binFolder, file), Path.Combine(folder, file));
    File.WriteAllText(Path.Combine(folder, "Example.exe.config"), config);

    ProcessStartInfo start = new ProcessStartInfo("mono", "Example.exe " + arguments);
    start.WorkingDirectory = folder;
    start.UseShellExecute = false;
    start.RedirectStandardOutput = true;
    start.RedirectStandardError = true;
    using(Process process = Process.Start(start))
    {
      // Error text is appended after normal output, so exception messages can be matched with
      // Contains.
      string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
      process.WaitForExit();
      Directory.Delete(folder, true);
      return output;
    }
  }

  private static string ShippedConfig()
  {
    return File.ReadAllText(Path.Combine(_binFolder, "Example.exe.config"));
  }

  [Fact]
  public void PagesAreSavedAndLoadedBackThroughTheDefaultProvider()
  {
    // "Home=hello" splits into ID Home and state "hello"; the pages print in argument order, then
    // the provider name.
    string output = RunExample(ShippedConfig(), "Home=hello Cart=2");

    // Carriage returns are removed so the comparison holds for either line-ending style.
    Assert.Equal("Home: hello\nCart: 2\nProvider: MemoryProvider\n", output.Replace("\r", ""));
  }

  [Fact]
  public void UnmatchedDefaultProviderFails()
  {
    // The swap only takes effect if the shipped config holds exactly this attribute text.
    string config = ShippedConfig().Replace("defaultProvider=\"MemoryProvider\"", "defaultProvider=\"Missing\"");

    string output = RunExample(config, "Home=hello");

    Assert.Contains("ViewStateProviderException: Unable to load default ViewStateProvider", output);
    // The failure must come before any page's state is printed.
    Assert.DoesNotContain("Home: hello", output);
  }

  [Fact]
  public void MissingSectionLeavesViewStateDisabled()
  {
    // With no section present, Main prints the disabled message and returns before saving
    // anything.
    string output = RunExample("<configuration/>", "Home=hello");

    Assert.Equal("View state is disabled\n", output.Replace("\r", ""));
  }

  [Fact]
  public void CollectionRejectsNullAndFindsAndCopiesAnAddedProvider()
  {
    ViewStateProviderCollection providers = new ViewStateProviderCollection();
    Assert.Throws<ArgumentNullException>(() => providers.Add(null));

    MemoryViewStateProvider provider = new MemoryViewStateProvider();
    // The name given here is the key that the collection indexer looks up below.
    provider.Initialize("Memory", new NameValueCollection());
    providers.Add(provider);
    Assert.Same(provider, providers["Memory"]);

    ViewStateProvider[] copied = new ViewStateProvider[1];
    providers.CopyTo(copied, 0);
    Assert.Same(provider, copied[0]);
  }
}
