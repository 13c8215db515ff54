/*
 * Describes one championship with its account and events, and raises PropertyChanged when either
 * name changes so that a bound view can refresh. FullName is computed from both names and has no
 * setter, so each name setter also raises a change for FullName. Without that second event,
 * anything bound to FullName would show stale text.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace BeldeVel.DataManagement.DMI.Definitions.Messages;

public class ChampionshipInfo : INotifyPropertyChanged
{
    private string _championshipName;
    private string _accountName;

    public ChampionshipInfo(string accountName, string accountId, string championshipId, string championshipName,
        List<EventInfo> events)
    {
        // The names are assigned through their setters, but no handler can be attached yet, so
        // construction raises no events.
        AccountId = accountId;
        ChampionshipId = championshipId;
        ChampionshipName = championshipName;
        Events = events;
        AccountName = accountName;
    }

    public string ChampionshipId { get; set; }

    public string ChampionshipName
    {
        get => _championshipName;
        set
        {
            // An unchanged value returns early, so assigning the same name again raises no events.
            if (value == _championshipName) return;
            _championshipName = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(FullName));
        }
    }

    public string AccountId { get; set; }

    public string AccountName
    {
        get => _accountName;
        set
        {
            if (value == _accountName) return;
            _accountName = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(FullName));
        }
    }

    public List<EventInfo> Events { get; set; }

    /// <summary>
    /// A null name concatenates as empty text: AccountName "A" with ChampionshipName null gives
    /// "A-".
    /// </summary>
    public string FullName => AccountName + "-" + ChampionshipName;

    public override string ToString()
    {
        return FullName;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
