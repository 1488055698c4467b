/*
 * Reads the system.web/viewstate configuration section, builds its configured providers and routes
 * page view-state loads and saves to the default one. The static constructor and each load or save
 * call run LoadProviders, which fills the shared static provider fields under a lock. The section
 * type supplies the providers, defaultProvider and enabled settings, and the collection type gives
 * typed access to ViewStateProvider entries.
 */
using System;
using System.Collections.Generic;
using System.Configuration.Provider;
using System.Web.UI;
using System.Web.Configuration;
using System.Configuration;

public class ViewStateManager {
  #region "Members"
  private static ViewStateProvider _provider = null;
  private static ViewStateProviderCollection _providers = null;
  private static object _lock = new object();
  private static bool _enabled = false, _enabledSet = false;
  #endregion

  public static ViewStateProvider Provider
  {
    get
    {
      return _provider;
    }
  }

  public static ViewStateProviderCollection Providers
  {
    get
    {
      return _providers;
    }
  }

  /// <summary>
  /// The flag is read from the section on first use and cached; LoadProviders also sets
  /// _enabledSet, so afterwards this returns the value LoadProviders chose.
  /// </summary>
  public static bool Enabled
  {
    get
    {
      if(!_enabledSet)
      {
        _enabled = GetViewStateSection().Enabled;
        _enabledSet = true;
      }
      return _enabled;
    }
  }
 
  /// <summary>
  /// Providers are ensured before the call is handed to the default provider.
  /// </summary>
  public static object LoadPageState(Control pControl)
  {
    LoadProviders();
    return _provider.LoadPageState(pControl);
  }

  public static void SavePageState(Control pControl,object viewState)
  {
    LoadProviders();
    _provider.SavePageState(pControl,viewState);
  }

  static ViewStateManager()
  {
    LoadProviders();
  }

  /// <summary>
  /// The outer null test skips the lock once a default provider exists; the inner test stops a
  /// thread that waited on the lock from rebuilding the collection. While view state is disabled,
  /// _provider stays null, so each call reads the section again.
  /// </summary>
  private static void LoadProviders()
  {
    if(_provider == null)
    {
      lock(_lock)
      {
        if(_provider == null)
        {
          ViewStateSection section = GetViewStateSection();

          // If the section is missing, _enabled keeps its false default, which also keeps the
          // later section dereferences unreached.
          if (section != null)
            _enabled = section.Enabled;

          _enabledSet = true;

          // Providers are created only when enabled; otherwise _providers and _provider stay null.
          if(_enabled)
          {
            _providers = new ViewStateProviderCollection();
            ProvidersHelper.InstantiateProviders(section.Providers,_providers,typeof (ViewStateProvider));
            
            // The lookup is by name, so if defaultProvider is "a" but only "b" is configured, the
            // indexer yields null and the exception below is thrown.
            _provider = _providers[section.DefaultProvider];

            if(_provider == null)
              throw new ViewStateProviderException("Unable to load default ViewStateProvider");
          }
        }
      }
    }
  }

  /// <summary>
  /// The cast result is null when the section is not present in configuration.
  /// </summary>
  private static ViewStateSection GetViewStateSection()
  {
    return (ViewStateSection) WebConfigurationManager.GetSection("system.web/viewstate");
  }
}
  
namespace System.Web.UI
{
  public class ViewStateProviderException : ProviderException
  {
    public ViewStateProviderException(){}
    public ViewStateProviderException(string message):base(message){}
    public ViewStateProviderException(string message, Exception innerException): base(message, innerException){}

  }
  
  public class ViewStateSection : ConfigurationSection
  {
    [ConfigurationProperty("providers")]
    public ProviderSettingsCollection Providers
    {
      get
      {
        return (ProviderSettingsCollection)this["providers"];
      }
    }

    [DefaultSettingValue("")]
    [ConfigurationProperty("defaultProvider")]
    public string DefaultProvider
    {
      get
      {
        return (string)this["defaultProvider"];
      }
      set
      {
        this["defaultProvider"] = value;
      }
    }

    [DefaultSettingValue("false")]
    [ConfigurationProperty("enabled")]
    public bool Enabled
    {
      get
      {
        return (bool)this["enabled"];
      }
      set
      {
        this["enabled"] = value;
      }
    }

  }

  public abstract class ViewStateProvider : ProviderBase
  {
    public abstract string ApplicationName { get; set; }
    public abstract string ViewStateKeyName { get; set; }
    public abstract object LoadPageState(Control pControl);
    public abstract void SavePageState(Control pControl, object viewState);
  }

  public class ViewStateProviderCollection : ProviderCollection
  {
    /// <summary>
    /// Hides the base indexer so lookups by name return a ViewStateProvider.
    /// </summary>
    public new ViewStateProvider this[string name]
    {
      get
      {
        return (ViewStateProvider)base[name];
      }
    }

    /// <summary>
    /// Null is rejected here; the base collection rejects duplicate names.
    /// </summary>
    public void Add(ViewStateProvider vsProvider)
    {
      if (vsProvider == null)
        throw new ArgumentNullException("vsProvider");

      if (!(vsProvider is ViewStateProvider))
        throw new ArgumentException("Invalid provider type", "vsProvider");

      base.Add(vsProvider);
    }

    public void CopyTo(ViewStateProvider[] array, int index)
    {
      base.CopyTo(array, index);
    }
  }
}
