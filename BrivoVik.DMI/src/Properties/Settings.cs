/*
 * The DMI control's settings: the DM REST server (Api mode) and the local DM server (Local mode), all
 * on this machine unless changed.
 */
using System.Configuration;

namespace BrivoVik.DMI.Properties;

public sealed class Settings : ApplicationSettingsBase
{
    public static Settings Default { get; } = (Settings)Synchronized(new Settings());

    [UserScopedSetting]
    [DefaultSettingValue("http://127.0.0.1:5000")]
    public string ApiHost
    {
        get => (string)this[nameof(ApiHost)];
        set => this[nameof(ApiHost)] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue("127.0.0.1")]
    public string LocalDmHost
    {
        get => (string)this[nameof(LocalDmHost)];
        set => this[nameof(LocalDmHost)] = value;
    }

    [UserScopedSetting]
    [DefaultSettingValue("5200")]
    public int LocalDmPort
    {
        get => (int)this[nameof(LocalDmPort)];
        set => this[nameof(LocalDmPort)] = value;
    }
}
