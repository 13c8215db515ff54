/*
 * Draws a coloured status light beside a text label, and shares one base control among four
 * displays for different links. Each subclass's UpdateStatusDisplay maps its own state value to an
 * eDMIConnectionStatus and a message. The message reaches the label through data binding on
 * ErrorMessage, while OnPaint reads the colour from ConnectionStatus. The label updates itself but
 * the light does not, so each update compares the old and new status and calls Refresh only when
 * it changed. States a subclass's switch does not handle leave the previous colour in place.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using BeldeVel.Core.NETStandard.Communication;
using BeldeVel.Core.NETStandard.Helpers;
using BrivoVik.DMI.ServerCommunication;

namespace BrivoVik.DMI;

public class ConnectionStatusDisplay : UserControl, INotifyPropertyChanged
{
    #region Fields
    /// <remarks>
    /// DON'T FORGET TO UPDATE <see cref="ErrorMessage"/> WHENEVER YOU MAKE CHANGES TO THIS!
    /// </remarks>
    private string _errorMessage;
    #endregion
    #region Properties
    /// <summary>
    /// The setter returns early on equal values, so the bound label is not notified needlessly;
    /// raising PropertyChanged is what pushes new text into lbl_StatusMessage.
    /// </summary>
    public string ErrorMessage
    {
        get { return _errorMessage; }
        protected set
        {
            if (value == _errorMessage)
                return;

            _errorMessage = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Starts as Connecting, so the light is yellow until the first update; only subclasses can set
    /// it.
    /// </summary>
    public eDMIConnectionStatus ConnectionStatus { get; protected set; } = eDMIConnectionStatus.Connecting;
    #endregion

    /// <summary>
    /// Protected, so only the subclasses below can be created. The binding must come after
    /// InitializeComponent because the label is created there, and it copies ErrorMessage into the
    /// label each time PropertyChanged is raised.
    /// </summary>
    protected ConnectionStatusDisplay()
    {
        InitializeComponent();
        lbl_StatusMessage.DataBindings.Add("Text", this, nameof(ErrorMessage), true, DataSourceUpdateMode.OnPropertyChanged);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        const float padding = 4;
        e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
        // Both Math.Min arguments are 16, so the circle is 16 - 4 = 12 pixels across, drawn at (0,
        // 6) to the left of the label at x 23.
        float radius = Math.Min(16, 16) - padding;
        // The brush rectangle matches the ellipse bounds, so the 45 degree gradient runs from
        // GetColor1 at the top-left to GetColor2 at the bottom-right of the circle.
        using (LinearGradientBrush brush = new(new RectangleF(new PointF(0, padding + 2), new SizeF(radius, radius)), GetColor1(), GetColor2(), 45f))
        {
            e.Graphics.FillEllipse(brush, 0, padding + 2, radius, radius);
        }

        using Pen pen = new(Color.Black, 1f);
        e.Graphics.DrawEllipse(pen, 0, padding + 2, radius, radius);
    }

    /// <summary>
    /// Colour for the top-left of the gradient; a status not listed here throws during painting.
    /// </summary>
    private Color GetColor1()
    {
        return ConnectionStatus switch
        {
            eDMIConnectionStatus.Connected => Color.Lime,
            eDMIConnectionStatus.Connecting => Color.Yellow,
            eDMIConnectionStatus.OAuthExpired or eDMIConnectionStatus.ApiKeyInvalid or eDMIConnectionStatus.NotConnected => Color.Red,
            _ => throw new NotSupportedException($"ConnectionStatus '{ConnectionStatus}' is not supported"),
        };
    }

    private Color GetColor2()
    {
        return ConnectionStatus switch
        {
            eDMIConnectionStatus.Connected => Color.Green,
            eDMIConnectionStatus.Connecting => Color.FromArgb(192, 192, 0),
            eDMIConnectionStatus.OAuthExpired or eDMIConnectionStatus.ApiKeyInvalid or eDMIConnectionStatus.NotConnected => Color.Maroon,
            _ => throw new NotSupportedException($"ConnectionStatus '{ConnectionStatus}' is not supported"),
        };
    }

    #region INotifyPropertyChanged Members
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>Raised with PropertyChanged for ErrorMessage: Mono's binding listens for this event, not PropertyChanged.</summary>
    public event EventHandler ErrorMessageChanged;

    /// <summary>
    /// CallerMemberName fills in the calling property's name, so the ErrorMessage setter raises
    /// "ErrorMessage", the name the label binding listens for.
    /// </summary>
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        if (propertyName == nameof(ErrorMessage))
            ErrorMessageChanged?.Invoke(this, EventArgs.Empty);
    }
    #endregion

    #region Designer
    private IContainer components;
    private Label lbl_StatusMessage;

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        lbl_StatusMessage = new Label();
        SuspendLayout();
        // 
        // lbl_StatusMessage
        // 
        lbl_StatusMessage.AutoSize = true;
        lbl_StatusMessage.Location = new Point(23, 2);
        lbl_StatusMessage.Name = "lbl_StatusMessage";
        lbl_StatusMessage.Size = new Size(88, 15);
        lbl_StatusMessage.TabIndex = 0;
        lbl_StatusMessage.Text = "Not Connected";
        lbl_StatusMessage.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // ConnectionStatusDisplay
        // 
        AutoScaleDimensions = new SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        AutoSize = true;
        AutoSizeMode = AutoSizeMode.GrowAndShrink;
        Controls.Add(lbl_StatusMessage);
        Margin = new Padding(4, 3, 4, 3);
        Name = "ConnectionStatusDisplay";
        Size = new Size(114, 17);
        ResumeLayout(false);
        PerformLayout();
    }
    #endregion
}
/// <summary>
/// Used for the telemetry connection
/// </summary>
public class TelemetryConnectionStatusDisplay : ConnectionStatusDisplay
{
    public void UpdateStatusDisplay(eSocketConnectionStatus socketConnectionStatus)
    {
        // The socket state's display name becomes the message; ?. leaves the message null when no
        // DisplayAttribute is returned.
        ErrorMessage = socketConnectionStatus.GetAttributeFromEnum<DisplayAttribute>()?.Name;
        eDMIConnectionStatus oldState = ConnectionStatus;
        // Example: Connecting after Connected changes the light from green to yellow and Refresh
        // runs; a second Connecting changes nothing.
        switch (socketConnectionStatus)
        {
            case eSocketConnectionStatus.Connected:
                ConnectionStatus = eDMIConnectionStatus.Connected;
                break;
            case eSocketConnectionStatus.NotConnected:
            case eSocketConnectionStatus.ConnectionFailedOnDataReceive:
            case eSocketConnectionStatus.ConnectionFailedToInitiate:
            case eSocketConnectionStatus.TimedOut:
            case eSocketConnectionStatus.TimeOutRetryFailed:
            case eSocketConnectionStatus.ErrorFromServer:
            case eSocketConnectionStatus.ErrorFromServerRetryFailed:
                ConnectionStatus = eDMIConnectionStatus.NotConnected;
                break;
            case eSocketConnectionStatus.Connecting:
                ConnectionStatus = eDMIConnectionStatus.Connecting;
                break;
        }

        if (ConnectionStatus != oldState)
        { this.Refresh(); }
    }
}
/// <summary>
/// Used for the ZENDARIX DM connection
/// </summary>
public class DMConnectionStatusDisplay : ConnectionStatusDisplay
{
    public void UpdateStatusDisplay(IDMIServerCommunication dmiServerCommunication)
    {
        eDMIConnectionStatus oldState = ConnectionStatus;

        // The API-based communication already reports an eDMIConnectionStatus, so it is used
        // directly. This includes OAuthExpired and ApiKeyInvalid, which only this path sets here
        // and which paint red.
        if (dmiServerCommunication is ApiDmiServerCommunication apiDMIServerCommunication)
        {
            ErrorMessage = apiDMIServerCommunication.DMConnectionStatus.GetAttributeFromEnum<DisplayAttribute>()?.Name;
            ConnectionStatus = apiDMIServerCommunication.DMConnectionStatus;
        }
        else
        {
            // Other communications expose a socket state, mapped with the same table as the
            // telemetry display.
            eSocketConnectionStatus socketConnectionStatus = dmiServerCommunication.ConnectionStatus;
            ErrorMessage = socketConnectionStatus.GetAttributeFromEnum<DisplayAttribute>()?.Name;
            switch (socketConnectionStatus)
            {
                case eSocketConnectionStatus.Connected:
                    ConnectionStatus = eDMIConnectionStatus.Connected;
                    break;
                case eSocketConnectionStatus.NotConnected:
                case eSocketConnectionStatus.ConnectionFailedOnDataReceive:
                case eSocketConnectionStatus.ConnectionFailedToInitiate:
                case eSocketConnectionStatus.TimedOut:
                case eSocketConnectionStatus.TimeOutRetryFailed:
                case eSocketConnectionStatus.ErrorFromServer:
                case eSocketConnectionStatus.ErrorFromServerRetryFailed:
                    ConnectionStatus = eDMIConnectionStatus.NotConnected;
                    break;
                case eSocketConnectionStatus.Connecting:
                    ConnectionStatus = eDMIConnectionStatus.Connecting;
                    break;
            }
        }
        if (ConnectionStatus != oldState)
        { this.Refresh(); }
    }
}
/// <summary>
/// Used for the send timing to DM Nav connection
/// </summary>
public class SendTimingConnectionStatusDisplay : ConnectionStatusDisplay
{
    public void UpdateStatusDisplay(eSendTimingInfoState sendTimingInfoState)
    {
        ErrorMessage = sendTimingInfoState.GetAttributeFromEnum<DisplayAttribute>()?.Name;
        eDMIConnectionStatus oldState = ConnectionStatus;
        // Only Active is green and every other listed state is red, so once one of these states
        // arrives the light never shows yellow.
        switch (sendTimingInfoState)
        {
            case eSendTimingInfoState.Active:
                ConnectionStatus = eDMIConnectionStatus.Connected;
                break;
            case eSendTimingInfoState.Inactive:
            case eSendTimingInfoState.WaitingForTelemetryStart:
            case eSendTimingInfoState.WaitingForSessionStart:
            case eSendTimingInfoState.EnablingSendTimingInfo:
                ConnectionStatus = eDMIConnectionStatus.NotConnected;
                break;
        }
        if (ConnectionStatus != oldState)
        { this.Refresh(); }
    }
}
public class SimpleConnectionStatusDisplay : ConnectionStatusDisplay
{
    public void UpdateStatusDisplay(bool isActive)
    {
        eDMIConnectionStatus oldState = ConnectionStatus;
        // Each branch sets both the status and the message, so the label matches the light.
        if (isActive)
        {
            ConnectionStatus = eDMIConnectionStatus.Connected;
            ErrorMessage = "Active";
        }
        else
        {
            ConnectionStatus = eDMIConnectionStatus.NotConnected;
            ErrorMessage = "Inactive";
        }
        if (ConnectionStatus != oldState)
        { this.Refresh(); }
    }
}
