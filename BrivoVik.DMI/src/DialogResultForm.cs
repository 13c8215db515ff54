/*
 * Yes/No confirmation window that either starts or stops sending timing information through the
 * DMIControlWindow passed in; IsStartSendTiming chooses which. However it closes, the Closing
 * handler resets that window's IsFileDialogOpen flag.
 */
using System.ComponentModel;
using DevComponents.DotNetBar.Metro;

namespace BrivoVik.DMI;

public class DialogResultForm : MetroForm
{
    #region Constructor
    public DialogResultForm(DMIControlWindow dmiControlWindow, bool isStartSendTiming)
    {
        InitializeComponent();
        pb_QuestionMark.Image = SystemIcons.Question.ToBitmap();
        DmiControlWindow = dmiControlWindow;
        IsStartSendTiming = isStartSendTiming;
        lbl_MessageText.DataBindings.Add("Text", this, nameof(MessageText), true, DataSourceUpdateMode.OnPropertyChanged);
        lbl_MessageText.SizeChanged += Lbl_MessageText_SizeChanged;
        Closing += DialogResultForm_Closing;
    }

    private void DialogResultForm_Closing(object sender, CancelEventArgs e)
    {
        DmiControlWindow.IsFileDialogOpen = false;
    }
    #endregion

    /// <summary>
    /// Keeps the buttons 5 pixels under the wrapping label and the form 50 pixels below them.
    /// Example: with the label at y 21 and 52 high, the buttons move to y 78 and Height becomes 78
    /// + 23 + 50 = 151.
    /// </summary>
    private void Lbl_MessageText_SizeChanged(object sender, EventArgs e)
    {
        btn_Yes.Location = new Point(btn_Yes.Location.X, lbl_MessageText.Location.Y + lbl_MessageText.Height + 5);
        btn_No.Location = new Point(btn_No.Location.X, lbl_MessageText.Location.Y + lbl_MessageText.Height + 5);
        Height = btn_Yes.Location.Y + btn_Yes.Height + 50;
    }

    #region Properties
    public string MessageText { get; set; }
    public bool IsStartSendTiming { get; set; }
    public DMIControlWindow DmiControlWindow { get; set; }
    #endregion

    private void btn_Yes_Click(object sender, EventArgs e)
    {
        if (IsStartSendTiming)
        {
            DmiControlWindow.StartSendTiming(true);
        }
        else
        {
            DmiControlWindow.StopSendTiming(true);
        }
        // Close follows either call, so the Closing handler clears the flag after the send-timing
        // change is requested.
        Close();
    }
    /// <summary>
    /// Also reached by Escape, since btn_No is the CancelButton; Enter triggers Yes as the
    /// AcceptButton.
    /// </summary>
    private void btn_No_Click(object sender, EventArgs e)
    {
        Close();
    }

    #region Designer
    private IContainer components;
    private Button btn_Yes;
    private Button btn_No;
    private Label lbl_MessageText;
    private PictureBox pb_QuestionMark;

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
        btn_Yes = new Button();
        btn_No = new Button();
        lbl_MessageText = new Label();
        pb_QuestionMark = new PictureBox();
        ((ISupportInitialize)pb_QuestionMark).BeginInit();
        SuspendLayout();
        // 
        // btn_Yes
        // 
        btn_Yes.Location = new Point(162, 98);
        btn_Yes.Name = "btn_Yes";
        btn_Yes.Size = new Size(75, 23);
        btn_Yes.TabIndex = 0;
        btn_Yes.Text = "Yes";
        btn_Yes.UseVisualStyleBackColor = true;
        btn_Yes.Click += btn_Yes_Click;
        // 
        // btn_No
        // 
        btn_No.DialogResult = DialogResult.Cancel;
        btn_No.Location = new Point(251, 98);
        btn_No.Name = "btn_No";
        btn_No.Size = new Size(75, 23);
        btn_No.TabIndex = 1;
        btn_No.Text = "No";
        btn_No.UseVisualStyleBackColor = true;
        btn_No.Click += btn_No_Click;
        // 
        // lbl_MessageText
        // 
        lbl_MessageText.AutoSize = true;
        lbl_MessageText.Location = new Point(61, 21);
        lbl_MessageText.MaximumSize = new Size(284, 0);
        lbl_MessageText.Name = "lbl_MessageText";
        lbl_MessageText.Size = new Size(284, 52);
        lbl_MessageText.TabIndex = 2;
        lbl_MessageText.Text = "No event selected in the DMI manager. Automatic session selection not successful, thus sending the timing info has been stopped. Do you want to resume sending timing information to ZENDARIX DM?";
        // 
        // pb_QuestionMark
        // 
        pb_QuestionMark.Location = new Point(15, 29);
        pb_QuestionMark.Name = "pb_QuestionMark";
        pb_QuestionMark.Size = new Size(40, 40);
        pb_QuestionMark.TabIndex = 3;
        pb_QuestionMark.TabStop = false;
        // 
        // DialogResultForm
        // 
        AcceptButton = btn_Yes;
        AutoScaleDimensions = new SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = btn_No;
        ClientSize = new Size(352, 133);
        Controls.Add(pb_QuestionMark);
        Controls.Add(lbl_MessageText);
        Controls.Add(btn_No);
        Controls.Add(btn_Yes);
        DoubleBuffered = true;
        ForeColor = Color.Black;
        Name = "DialogResultForm";
        ShowIcon = false;
        StartPosition = FormStartPosition.CenterScreen;
        Text = "Session selection required";
        TopMost = true;
        ((ISupportInitialize)pb_QuestionMark).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }
    #endregion
}
