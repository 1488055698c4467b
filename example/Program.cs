using System;
using System.Collections.Generic;
using System.Web.UI;

/// <summary>
/// The caller's provider, named in App.config: keeps each control's state in memory under the
/// control's ID.
/// </summary>
public class MemoryViewStateProvider : ViewStateProvider
{
  private Dictionary<string, object> _states = new Dictionary<string, object>();

  public override string ApplicationName { get; set; }
  public override string ViewStateKeyName { get; set; }

  public override object LoadPageState(Control pControl)
  {
    return _states[pControl.ID];
  }

  public override void SavePageState(Control pControl, object viewState)
  {
    _states[pControl.ID] = viewState;
  }
}

public class Program
{
  /// <summary>
  /// Saves each Name=state argument as the state of a page with that ID, loads it back and prints
  /// it, then names the default provider.
  /// </summary>
  public static void Main(string[] args)
  {
    if(!ViewStateManager.Enabled)
    {
      Console.WriteLine("View state is disabled");
      return;
    }

    List<Page> pages = new List<Page>();
    foreach(string arg in args)
    {
      string[] parts = arg.Split(new char[] { '=' }, 2);
      Page page = new Page();
      page.ID = parts[0];
      ViewStateManager.SavePageState(page, parts[1]);
      pages.Add(page);
    }

    foreach(Page page in pages)
      Console.WriteLine(page.ID + ": " + ViewStateManager.LoadPageState(page));

    Console.WriteLine("Provider: " + ViewStateManager.Provider.Name);
  }
}
