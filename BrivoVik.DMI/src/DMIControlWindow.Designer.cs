namespace BrivoVik.DMI;

partial class DMIControlWindow
{
    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new();
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new();
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new();
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new();
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new();
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new();
        tabControl1 = new System.Windows.Forms.TabControl();
        tabPage1 = new System.Windows.Forms.TabPage();
        panel4 = new System.Windows.Forms.Panel();
        gb_ContextSelection = new System.Windows.Forms.GroupBox();
        lbl_Sessions = new System.Windows.Forms.Label();
        lbl_Events = new System.Windows.Forms.Label();
        lbl_Championships = new System.Windows.Forms.Label();
        cmb_Championships = new DevComponents.DotNetBar.Controls.ComboBoxEx();
        cmb_Events = new DevComponents.DotNetBar.Controls.ComboBoxEx();
        cmb_Sessions = new DevComponents.DotNetBar.Controls.ComboBoxEx();
        tabControl2 = new System.Windows.Forms.TabControl();
        tabPage8 = new System.Windows.Forms.TabPage();
        dgv_CarCorrelation = new DevComponents.DotNetBar.Controls.DataGridViewX();
        tabPage5 = new System.Windows.Forms.TabPage();
        dgv_DriverCorrelation = new DevComponents.DotNetBar.Controls.DataGridViewX();
        tabPage6 = new System.Windows.Forms.TabPage();
        dgv_SectorCorrelation = new DevComponents.DotNetBar.Controls.DataGridViewX();
        tabPage7 = new System.Windows.Forms.TabPage();
        dgv_SpeedTrapCorrelation = new DevComponents.DotNetBar.Controls.DataGridViewX();
        gb_dmiControl = new System.Windows.Forms.GroupBox();
        pg_dmiOptions = new DevComponents.DotNetBar.AdvPropertyGrid();
        chb_SendTiming = new BrivoVik.DMI.Controls.ToggleSwitch();
        gb_DMI = new System.Windows.Forms.GroupBox();
        pg_autoDmi = new DevComponents.DotNetBar.AdvPropertyGrid();
        dgv_SessionCorrelation = new DevComponents.DotNetBar.Controls.DataGridViewX();
        tb_EventAllowString = new System.Windows.Forms.TextBox();
        lbl_EventAllowString = new System.Windows.Forms.Label();
        btn_CopySessionName = new System.Windows.Forms.Button();
        tabPage2 = new System.Windows.Forms.TabPage();
        panel3 = new System.Windows.Forms.Panel();
        gb_telemetryOptions = new System.Windows.Forms.GroupBox();
        pg_telemetryParameters = new DevComponents.DotNetBar.AdvPropertyGrid();
        gb_telemetryCarChannels = new System.Windows.Forms.GroupBox();
        label8 = new System.Windows.Forms.Label();
        tb_TelemChannelFilter = new System.Windows.Forms.TextBox();
        label10 = new System.Windows.Forms.Label();
        dgv_Telemetry = new System.Windows.Forms.DataGridView();
        tabPage3 = new System.Windows.Forms.TabPage();
        panel2 = new System.Windows.Forms.Panel();
        gb_weatherControl = new System.Windows.Forms.GroupBox();
        chb_SendWeather = new BrivoVik.DMI.Controls.ToggleSwitch();
        pg_weatherOptions = new DevComponents.DotNetBar.AdvPropertyGrid();
        btn_ClearLastMeasurementTime = new System.Windows.Forms.Button();
        tabPage4 = new System.Windows.Forms.TabPage();
        panel1 = new System.Windows.Forms.Panel();
        gb_advancedFeatures = new System.Windows.Forms.GroupBox();
        btn_LoadEventCarData = new System.Windows.Forms.Button();
        gb_advancedOptions = new System.Windows.Forms.GroupBox();
        pg_advancedOptions = new DevComponents.DotNetBar.AdvPropertyGrid();
        csd_Telemetry = new TelemetryConnectionStatusDisplay();
        lbl_telemetryConnectionStatus = new System.Windows.Forms.Label();
        gb_dmiStatus = new System.Windows.Forms.GroupBox();
        panel8 = new System.Windows.Forms.Panel();
        csd_sendWeather = new SimpleConnectionStatusDisplay();
        panel7 = new System.Windows.Forms.Panel();
        lbl_sendingWeather = new System.Windows.Forms.Label();
        panel6 = new System.Windows.Forms.Panel();
        csd_DM = new DMConnectionStatusDisplay();
        csd_SendTiming = new SendTimingConnectionStatusDisplay();
        panel5 = new System.Windows.Forms.Panel();
        lbl_SendingTimingInfo = new System.Windows.Forms.Label();
        lbl_DMConnection = new System.Windows.Forms.Label();
        tabControl1.SuspendLayout();
        tabPage1.SuspendLayout();
        panel4.SuspendLayout();
        gb_ContextSelection.SuspendLayout();
        tabControl2.SuspendLayout();
        tabPage8.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)dgv_CarCorrelation).BeginInit();
        tabPage5.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)dgv_DriverCorrelation).BeginInit();
        tabPage6.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)dgv_SectorCorrelation).BeginInit();
        tabPage7.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)dgv_SpeedTrapCorrelation).BeginInit();
        gb_dmiControl.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)pg_dmiOptions).BeginInit();
        gb_DMI.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)pg_autoDmi).BeginInit();
        
        ((System.ComponentModel.ISupportInitialize)dgv_SessionCorrelation).BeginInit();
        tabPage2.SuspendLayout();
        panel3.SuspendLayout();
        gb_telemetryOptions.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)pg_telemetryParameters).BeginInit();
        gb_telemetryCarChannels.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)dgv_Telemetry).BeginInit();
        tabPage3.SuspendLayout();
        panel2.SuspendLayout();
        gb_weatherControl.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)pg_weatherOptions).BeginInit();
        tabPage4.SuspendLayout();
        panel1.SuspendLayout();
        gb_advancedFeatures.SuspendLayout();
        gb_advancedOptions.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)pg_advancedOptions).BeginInit();
        gb_dmiStatus.SuspendLayout();
        panel8.SuspendLayout();
        panel7.SuspendLayout();
        panel6.SuspendLayout();
        panel5.SuspendLayout();
        SuspendLayout();
        // 
        // tabControl1
        // 
        tabControl1.Controls.Add(tabPage1);
        tabControl1.Controls.Add(tabPage2);
        tabControl1.Controls.Add(tabPage3);
        tabControl1.Controls.Add(tabPage4);
        tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
        tabControl1.Location = new System.Drawing.Point(2, 66);
        tabControl1.Name = "tabControl1";
        tabControl1.SelectedIndex = 0;
        tabControl1.Size = new System.Drawing.Size(1343, 675);
        tabControl1.TabIndex = 0;
        // 
        // tabPage1
        // 
        tabPage1.Controls.Add(panel4);
        tabPage1.Location = new System.Drawing.Point(4, 24);
        tabPage1.Name = "tabPage1";
        tabPage1.Padding = new System.Windows.Forms.Padding(3);
        tabPage1.Size = new System.Drawing.Size(1335, 647);
        tabPage1.TabIndex = 0;
        tabPage1.Text = "Data Management";
        tabPage1.UseVisualStyleBackColor = true;
        // 
        // panel4
        // 
        panel4.AutoScroll = true;
        panel4.Controls.Add(gb_ContextSelection);
        panel4.Controls.Add(tabControl2);
        panel4.Controls.Add(gb_dmiControl);
        panel4.Controls.Add(gb_DMI);
        panel4.Dock = System.Windows.Forms.DockStyle.Fill;
        panel4.Location = new System.Drawing.Point(3, 3);
        panel4.Name = "panel4";
        panel4.Size = new System.Drawing.Size(1329, 641);
        panel4.TabIndex = 35;
        // 
        // gb_ContextSelection
        // 
        gb_ContextSelection.Controls.Add(lbl_Sessions);
        gb_ContextSelection.Controls.Add(lbl_Events);
        gb_ContextSelection.Controls.Add(lbl_Championships);
        gb_ContextSelection.Controls.Add(cmb_Championships);
        gb_ContextSelection.Controls.Add(cmb_Events);
        gb_ContextSelection.Controls.Add(cmb_Sessions);
        gb_ContextSelection.Location = new System.Drawing.Point(2, 1);
        gb_ContextSelection.Margin = new System.Windows.Forms.Padding(2, 1, 2, 1);
        gb_ContextSelection.Name = "gb_ContextSelection";
        gb_ContextSelection.Padding = new System.Windows.Forms.Padding(2, 1, 2, 1);
        gb_ContextSelection.Size = new System.Drawing.Size(373, 112);
        gb_ContextSelection.TabIndex = 1;
        gb_ContextSelection.TabStop = false;
        gb_ContextSelection.Text = "Context Selection";
        // 
        // lbl_Sessions
        // 
        lbl_Sessions.AutoSize = true;
        lbl_Sessions.Location = new System.Drawing.Point(46, 79);
        lbl_Sessions.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
        lbl_Sessions.Name = "lbl_Sessions";
        lbl_Sessions.Size = new System.Drawing.Size(83, 15);
        lbl_Sessions.TabIndex = 39;
        lbl_Sessions.Text = "Select Session:";
        lbl_Sessions.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // lbl_Events
        // 
        lbl_Events.AutoSize = true;
        lbl_Events.Location = new System.Drawing.Point(56, 49);
        lbl_Events.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
        lbl_Events.Name = "lbl_Events";
        lbl_Events.Size = new System.Drawing.Size(73, 15);
        lbl_Events.TabIndex = 38;
        lbl_Events.Text = "Select Event:";
        lbl_Events.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // lbl_Championships
        // 
        lbl_Championships.AutoSize = true;
        lbl_Championships.Location = new System.Drawing.Point(2, 19);
        lbl_Championships.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
        lbl_Championships.Name = "lbl_Championships";
        lbl_Championships.Size = new System.Drawing.Size(127, 15);
        lbl_Championships.TabIndex = 37;
        lbl_Championships.Text = "Select Championships:";
        lbl_Championships.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // cmb_Championships
        // 
        cmb_Championships.DisplayMember = "Text";
        cmb_Championships.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
        cmb_Championships.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        cmb_Championships.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        cmb_Championships.ForeColor = System.Drawing.Color.Black;
        cmb_Championships.FormattingEnabled = true;
        cmb_Championships.ItemHeight = 17;
        cmb_Championships.Location = new System.Drawing.Point(130, 19);
        cmb_Championships.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        cmb_Championships.Name = "cmb_Championships";
        cmb_Championships.Size = new System.Drawing.Size(233, 23);
        cmb_Championships.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
        cmb_Championships.TabIndex = 1;
        // 
        // cmb_Events
        // 
        cmb_Events.DisplayMember = "Text";
        cmb_Events.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
        cmb_Events.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        cmb_Events.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        cmb_Events.ForeColor = System.Drawing.Color.Black;
        cmb_Events.FormattingEnabled = true;
        cmb_Events.ItemHeight = 17;
        cmb_Events.Location = new System.Drawing.Point(130, 49);
        cmb_Events.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        cmb_Events.Name = "cmb_Events";
        cmb_Events.Size = new System.Drawing.Size(233, 23);
        cmb_Events.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
        cmb_Events.TabIndex = 3;
        // 
        // cmb_Sessions
        // 
        cmb_Sessions.DisplayMember = "Text";
        cmb_Sessions.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
        cmb_Sessions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        cmb_Sessions.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        cmb_Sessions.ForeColor = System.Drawing.Color.Black;
        cmb_Sessions.FormattingEnabled = true;
        cmb_Sessions.ItemHeight = 17;
        cmb_Sessions.Location = new System.Drawing.Point(130, 79);
        cmb_Sessions.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        cmb_Sessions.Name = "cmb_Sessions";
        cmb_Sessions.Size = new System.Drawing.Size(233, 23);
        cmb_Sessions.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
        cmb_Sessions.TabIndex = 5;
        // 
        // tabControl2
        // 
        tabControl2.Controls.Add(tabPage8);
        tabControl2.Controls.Add(tabPage5);
        tabControl2.Controls.Add(tabPage6);
        tabControl2.Controls.Add(tabPage7);
        tabControl2.Location = new System.Drawing.Point(2, 117);
        tabControl2.Name = "tabControl2";
        tabControl2.SelectedIndex = 0;
        tabControl2.Size = new System.Drawing.Size(758, 202);
        tabControl2.TabIndex = 34;
        // 
        // tabPage8
        // 
        tabPage8.Controls.Add(dgv_CarCorrelation);
        tabPage8.Location = new System.Drawing.Point(4, 24);
        tabPage8.Name = "tabPage8";
        tabPage8.Padding = new System.Windows.Forms.Padding(3);
        tabPage8.Size = new System.Drawing.Size(750, 174);
        tabPage8.TabIndex = 3;
        tabPage8.Text = "Cars";
        tabPage8.UseVisualStyleBackColor = true;
        // 
        // dgv_CarCorrelation
        // 
        dgv_CarCorrelation.AllowUserToAddRows = false;
        dgv_CarCorrelation.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
        dgv_CarCorrelation.BackgroundColor = System.Drawing.Color.White;
        dgv_CarCorrelation.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
        dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
        dataGridViewCellStyle1.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
        dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
        dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
        dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.ControlText;
        dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
        dgv_CarCorrelation.DefaultCellStyle = dataGridViewCellStyle1;
        dgv_CarCorrelation.Dock = System.Windows.Forms.DockStyle.Fill;
        dgv_CarCorrelation.GridColor = System.Drawing.Color.FromArgb(208, 215, 229);
        dgv_CarCorrelation.Location = new System.Drawing.Point(3, 3);
        dgv_CarCorrelation.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        dgv_CarCorrelation.Name = "dgv_CarCorrelation";
        dgv_CarCorrelation.RowHeadersVisible = false;
        dgv_CarCorrelation.RowHeadersWidth = 62;
        dgv_CarCorrelation.Size = new System.Drawing.Size(744, 168);
        dgv_CarCorrelation.TabIndex = 36;
        // 
        // tabPage5
        // 
        tabPage5.Controls.Add(dgv_DriverCorrelation);
        tabPage5.Location = new System.Drawing.Point(4, 24);
        tabPage5.Name = "tabPage5";
        tabPage5.Padding = new System.Windows.Forms.Padding(3);
        tabPage5.Size = new System.Drawing.Size(750, 174);
        tabPage5.TabIndex = 0;
        tabPage5.Text = "Drivers";
        tabPage5.UseVisualStyleBackColor = true;
        // 
        // dgv_DriverCorrelation
        // 
        dgv_DriverCorrelation.AllowUserToAddRows = false;
        dgv_DriverCorrelation.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
        dgv_DriverCorrelation.BackgroundColor = System.Drawing.Color.White;
        dgv_DriverCorrelation.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
        dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
        dataGridViewCellStyle2.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
        dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
        dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
        dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.ControlText;
        dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
        dgv_DriverCorrelation.DefaultCellStyle = dataGridViewCellStyle2;
        dgv_DriverCorrelation.Dock = System.Windows.Forms.DockStyle.Fill;
        dgv_DriverCorrelation.GridColor = System.Drawing.Color.FromArgb(208, 215, 229);
        dgv_DriverCorrelation.Location = new System.Drawing.Point(3, 3);
        dgv_DriverCorrelation.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        dgv_DriverCorrelation.Name = "dgv_DriverCorrelation";
        dgv_DriverCorrelation.RowHeadersVisible = false;
        dgv_DriverCorrelation.RowHeadersWidth = 62;
        dgv_DriverCorrelation.Size = new System.Drawing.Size(744, 168);
        dgv_DriverCorrelation.TabIndex = 8;
        // 
        // tabPage6
        // 
        tabPage6.Controls.Add(dgv_SectorCorrelation);
        tabPage6.Location = new System.Drawing.Point(4, 24);
        tabPage6.Name = "tabPage6";
        tabPage6.Padding = new System.Windows.Forms.Padding(3);
        tabPage6.Size = new System.Drawing.Size(750, 174);
        tabPage6.TabIndex = 1;
        tabPage6.Text = "Sectors";
        tabPage6.UseVisualStyleBackColor = true;
        // 
        // dgv_SectorCorrelation
        // 
        dgv_SectorCorrelation.AllowUserToAddRows = false;
        dgv_SectorCorrelation.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
        dgv_SectorCorrelation.BackgroundColor = System.Drawing.Color.White;
        dgv_SectorCorrelation.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
        dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Window;
        dataGridViewCellStyle3.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
        dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.ControlText;
        dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
        dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.ControlText;
        dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
        dgv_SectorCorrelation.DefaultCellStyle = dataGridViewCellStyle3;
        dgv_SectorCorrelation.Dock = System.Windows.Forms.DockStyle.Fill;
        dgv_SectorCorrelation.GridColor = System.Drawing.Color.FromArgb(208, 215, 229);
        dgv_SectorCorrelation.Location = new System.Drawing.Point(3, 3);
        dgv_SectorCorrelation.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        dgv_SectorCorrelation.Name = "dgv_SectorCorrelation";
        dgv_SectorCorrelation.RowHeadersVisible = false;
        dgv_SectorCorrelation.RowHeadersWidth = 62;
        dgv_SectorCorrelation.Size = new System.Drawing.Size(744, 168);
        dgv_SectorCorrelation.TabIndex = 9;
        // 
        // tabPage7
        // 
        tabPage7.Controls.Add(dgv_SpeedTrapCorrelation);
        tabPage7.Location = new System.Drawing.Point(4, 24);
        tabPage7.Name = "tabPage7";
        tabPage7.Padding = new System.Windows.Forms.Padding(3);
        tabPage7.Size = new System.Drawing.Size(750, 174);
        tabPage7.TabIndex = 2;
        tabPage7.Text = "Speed Traps";
        tabPage7.UseVisualStyleBackColor = true;
        // 
        // dgv_SpeedTrapCorrelation
        // 
        dgv_SpeedTrapCorrelation.AllowUserToAddRows = false;
        dgv_SpeedTrapCorrelation.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
        dgv_SpeedTrapCorrelation.BackgroundColor = System.Drawing.Color.White;
        dgv_SpeedTrapCorrelation.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
        dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Window;
        dataGridViewCellStyle4.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
        dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.ControlText;
        dataGridViewCellStyle4.SelectionBackColor = System.Drawing.SystemColors.Highlight;
        dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.ControlText;
        dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
        dgv_SpeedTrapCorrelation.DefaultCellStyle = dataGridViewCellStyle4;
        dgv_SpeedTrapCorrelation.Dock = System.Windows.Forms.DockStyle.Fill;
        dgv_SpeedTrapCorrelation.GridColor = System.Drawing.Color.FromArgb(208, 215, 229);
        dgv_SpeedTrapCorrelation.Location = new System.Drawing.Point(3, 3);
        dgv_SpeedTrapCorrelation.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        dgv_SpeedTrapCorrelation.Name = "dgv_SpeedTrapCorrelation";
        dgv_SpeedTrapCorrelation.RowHeadersVisible = false;
        dgv_SpeedTrapCorrelation.RowHeadersWidth = 62;
        dgv_SpeedTrapCorrelation.Size = new System.Drawing.Size(744, 168);
        dgv_SpeedTrapCorrelation.TabIndex = 25;
        // 
        // gb_dmiControl
        // 
        gb_dmiControl.Controls.Add(pg_dmiOptions);
        gb_dmiControl.Controls.Add(chb_SendTiming);
        gb_dmiControl.Location = new System.Drawing.Point(379, 1);
        gb_dmiControl.Margin = new System.Windows.Forms.Padding(2, 1, 2, 1);
        gb_dmiControl.Name = "gb_dmiControl";
        gb_dmiControl.Padding = new System.Windows.Forms.Padding(2, 1, 2, 1);
        gb_dmiControl.Size = new System.Drawing.Size(379, 112);
        gb_dmiControl.TabIndex = 3;
        gb_dmiControl.TabStop = false;
        gb_dmiControl.Text = "Control";
        // 
        // pg_dmiOptions
        // 
        pg_dmiOptions.Dock = System.Windows.Forms.DockStyle.Top;
        pg_dmiOptions.GridLinesColor = System.Drawing.Color.WhiteSmoke;
        pg_dmiOptions.Location = new System.Drawing.Point(2, 17);
        pg_dmiOptions.Name = "pg_dmiOptions";
        pg_dmiOptions.PropertySort = DevComponents.DotNetBar.ePropertySort.Categorized;
        pg_dmiOptions.Size = new System.Drawing.Size(375, 36);
        pg_dmiOptions.TabIndex = 41;
        pg_dmiOptions.Text = "advPropertyGrid1";
        pg_dmiOptions.ToolbarVisible = false;
        // 
        // chb_SendTiming
        // 
        chb_SendTiming.Location = new System.Drawing.Point(42, 70);
        chb_SendTiming.Name = "chb_SendTiming";
        chb_SendTiming.Padding = new System.Windows.Forms.Padding(4);
        chb_SendTiming.Size = new System.Drawing.Size(170, 16);
        chb_SendTiming.TabIndex = 40;
        chb_SendTiming.Text = "Send Timing Information";
        chb_SendTiming.UseVisualStyleBackColor = true;
        // 
        // gb_DMI
        // 
        gb_DMI.Controls.Add(pg_autoDmi);
        gb_DMI.Controls.Add(dgv_SessionCorrelation);
        gb_DMI.Controls.Add(tb_EventAllowString);
        gb_DMI.Controls.Add(lbl_EventAllowString);
        gb_DMI.Controls.Add(btn_CopySessionName);
        gb_DMI.Location = new System.Drawing.Point(2, 319);
        gb_DMI.Margin = new System.Windows.Forms.Padding(2, 1, 2, 1);
        gb_DMI.Name = "gb_DMI";
        gb_DMI.Padding = new System.Windows.Forms.Padding(2, 1, 2, 1);
        gb_DMI.Size = new System.Drawing.Size(756, 280);
        gb_DMI.TabIndex = 4;
        gb_DMI.TabStop = false;
        gb_DMI.Text = "Auto DMI";
        // 
        // pg_autoDmi
        // 
        pg_autoDmi.GridLinesColor = System.Drawing.Color.WhiteSmoke;
        pg_autoDmi.Location = new System.Drawing.Point(7, 17);
        pg_autoDmi.Name = "pg_autoDmi";
        pg_autoDmi.PropertySort = DevComponents.DotNetBar.ePropertySort.Categorized;
        pg_autoDmi.Size = new System.Drawing.Size(269, 54);
        pg_autoDmi.TabIndex = 43;
        pg_autoDmi.Text = "advPropertyGrid1";
        pg_autoDmi.ToolbarVisible = false;
        // 
        // dgv_SessionCorrelation
        // 
        dgv_SessionCorrelation.AllowUserToAddRows = false;
        dgv_SessionCorrelation.AllowUserToDeleteRows = false;
        dgv_SessionCorrelation.AllowUserToResizeColumns = false;
        dgv_SessionCorrelation.AllowUserToResizeRows = false;
        dgv_SessionCorrelation.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
        dgv_SessionCorrelation.BackgroundColor = System.Drawing.Color.White;
        dgv_SessionCorrelation.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
        dataGridViewCellStyle5.BackColor = System.Drawing.SystemColors.Window;
        dataGridViewCellStyle5.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
        dataGridViewCellStyle5.ForeColor = System.Drawing.SystemColors.ControlText;
        dataGridViewCellStyle5.SelectionBackColor = System.Drawing.SystemColors.Highlight;
        dataGridViewCellStyle5.SelectionForeColor = System.Drawing.SystemColors.ControlText;
        dataGridViewCellStyle5.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
        dgv_SessionCorrelation.DefaultCellStyle = dataGridViewCellStyle5;
        dgv_SessionCorrelation.GridColor = System.Drawing.Color.FromArgb(208, 215, 229);
        dgv_SessionCorrelation.Location = new System.Drawing.Point(6, 77);
        dgv_SessionCorrelation.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        dgv_SessionCorrelation.Name = "dgv_SessionCorrelation";
        dgv_SessionCorrelation.RowHeadersVisible = false;
        dgv_SessionCorrelation.RowHeadersWidth = 62;
        dgv_SessionCorrelation.Size = new System.Drawing.Size(743, 196);
        dgv_SessionCorrelation.TabIndex = 36;
        // 
        // tb_EventAllowString
        // 
        tb_EventAllowString.Location = new System.Drawing.Point(397, 48);
        tb_EventAllowString.Name = "tb_EventAllowString";
        tb_EventAllowString.Size = new System.Drawing.Size(353, 23);
        tb_EventAllowString.TabIndex = 16;
        // 
        // lbl_EventAllowString
        // 
        lbl_EventAllowString.AutoSize = true;
        lbl_EventAllowString.Location = new System.Drawing.Point(282, 51);
        lbl_EventAllowString.Name = "lbl_EventAllowString";
        lbl_EventAllowString.Size = new System.Drawing.Size(106, 15);
        lbl_EventAllowString.TabIndex = 15;
        lbl_EventAllowString.Text = "Event Allow String:";
        // 
        // btn_CopySessionName
        // 
        btn_CopySessionName.Location = new System.Drawing.Point(282, 17);
        btn_CopySessionName.Name = "btn_CopySessionName";
        btn_CopySessionName.Size = new System.Drawing.Size(133, 23);
        btn_CopySessionName.TabIndex = 3;
        btn_CopySessionName.Text = "Copy Session Name";
        btn_CopySessionName.UseVisualStyleBackColor = true;
        // 
        // tabPage2
        // 
        tabPage2.Controls.Add(panel3);
        tabPage2.Location = new System.Drawing.Point(4, 24);
        tabPage2.Name = "tabPage2";
        tabPage2.Padding = new System.Windows.Forms.Padding(3);
        tabPage2.Size = new System.Drawing.Size(1335, 647);
        tabPage2.TabIndex = 1;
        tabPage2.Text = "Telemetry";
        tabPage2.UseVisualStyleBackColor = true;
        // 
        // panel3
        // 
        panel3.AutoScroll = true;
        panel3.Controls.Add(gb_telemetryOptions);
        panel3.Controls.Add(gb_telemetryCarChannels);
        panel3.Dock = System.Windows.Forms.DockStyle.Fill;
        panel3.Location = new System.Drawing.Point(3, 3);
        panel3.Name = "panel3";
        panel3.Size = new System.Drawing.Size(1329, 641);
        panel3.TabIndex = 13;
        // 
        // gb_telemetryOptions
        // 
        gb_telemetryOptions.Controls.Add(pg_telemetryParameters);
        gb_telemetryOptions.Location = new System.Drawing.Point(2, 1);
        gb_telemetryOptions.Margin = new System.Windows.Forms.Padding(2, 1, 2, 1);
        gb_telemetryOptions.Name = "gb_telemetryOptions";
        gb_telemetryOptions.Padding = new System.Windows.Forms.Padding(2, 1, 2, 1);
        gb_telemetryOptions.Size = new System.Drawing.Size(398, 170);
        gb_telemetryOptions.TabIndex = 2;
        gb_telemetryOptions.TabStop = false;
        gb_telemetryOptions.Text = "Options";
        // 
        // pg_telemetryParameters
        // 
        pg_telemetryParameters.Dock = System.Windows.Forms.DockStyle.Fill;
        pg_telemetryParameters.GridLinesColor = System.Drawing.Color.WhiteSmoke;
        pg_telemetryParameters.Location = new System.Drawing.Point(2, 17);
        pg_telemetryParameters.Name = "pg_telemetryParameters";
        pg_telemetryParameters.Size = new System.Drawing.Size(394, 152);
        pg_telemetryParameters.SubPropertiesDefaultSort = DevComponents.DotNetBar.ePropertySort.CategorizedAlphabetical;
        pg_telemetryParameters.TabIndex = 0;
        pg_telemetryParameters.Text = "advPropertyGrid1";
        pg_telemetryParameters.ToolbarVisible = false;
        // 
        // gb_telemetryCarChannels
        // 
        gb_telemetryCarChannels.Controls.Add(label8);
        gb_telemetryCarChannels.Controls.Add(tb_TelemChannelFilter);
        gb_telemetryCarChannels.Controls.Add(label10);
        gb_telemetryCarChannels.Controls.Add(dgv_Telemetry);
        gb_telemetryCarChannels.Location = new System.Drawing.Point(4, 174);
        gb_telemetryCarChannels.Margin = new System.Windows.Forms.Padding(2, 1, 2, 1);
        gb_telemetryCarChannels.Name = "gb_telemetryCarChannels";
        gb_telemetryCarChannels.Padding = new System.Windows.Forms.Padding(2, 1, 2, 1);
        gb_telemetryCarChannels.Size = new System.Drawing.Size(688, 258);
        gb_telemetryCarChannels.TabIndex = 11;
        gb_telemetryCarChannels.TabStop = false;
        gb_telemetryCarChannels.Text = "Car Channels";
        // 
        // label8
        // 
        label8.AutoSize = true;
        label8.Location = new System.Drawing.Point(4, 51);
        label8.Name = "label8";
        label8.Size = new System.Drawing.Size(59, 15);
        label8.TabIndex = 8;
        label8.Text = "Channels:";
        // 
        // tb_TelemChannelFilter
        // 
        tb_TelemChannelFilter.Location = new System.Drawing.Point(221, 20);
        tb_TelemChannelFilter.Name = "tb_TelemChannelFilter";
        tb_TelemChannelFilter.Size = new System.Drawing.Size(462, 23);
        tb_TelemChannelFilter.TabIndex = 10;
        // 
        // label10
        // 
        label10.AutoSize = true;
        label10.Location = new System.Drawing.Point(5, 23);
        label10.Name = "label10";
        label10.Size = new System.Drawing.Size(193, 15);
        label10.TabIndex = 9;
        label10.Text = "Telemetry Filter (blocked channels):";
        // 
        // dgv_Telemetry
        // 
        dgv_Telemetry.BackgroundColor = System.Drawing.Color.White;
        dgv_Telemetry.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
        dataGridViewCellStyle6.BackColor = System.Drawing.SystemColors.Window;
        dataGridViewCellStyle6.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
        dataGridViewCellStyle6.ForeColor = System.Drawing.SystemColors.ControlText;
        dataGridViewCellStyle6.SelectionBackColor = System.Drawing.SystemColors.Highlight;
        dataGridViewCellStyle6.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
        dataGridViewCellStyle6.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
        dgv_Telemetry.DefaultCellStyle = dataGridViewCellStyle6;
        dgv_Telemetry.GridColor = System.Drawing.Color.Gray;
        dgv_Telemetry.Location = new System.Drawing.Point(5, 72);
        dgv_Telemetry.Name = "dgv_Telemetry";
        dgv_Telemetry.RowHeadersVisible = false;
        dgv_Telemetry.RowTemplate.Height = 25;
        dgv_Telemetry.Size = new System.Drawing.Size(678, 180);
        dgv_Telemetry.TabIndex = 7;
        // 
        // tabPage3
        // 
        tabPage3.Controls.Add(panel2);
        tabPage3.Location = new System.Drawing.Point(4, 24);
        tabPage3.Name = "tabPage3";
        tabPage3.Padding = new System.Windows.Forms.Padding(3);
        tabPage3.Size = new System.Drawing.Size(1335, 647);
        tabPage3.TabIndex = 2;
        tabPage3.Text = "Weather";
        tabPage3.UseVisualStyleBackColor = true;
        // 
        // panel2
        // 
        panel2.AutoScroll = true;
        panel2.Controls.Add(gb_weatherControl);
        panel2.Dock = System.Windows.Forms.DockStyle.Fill;
        panel2.Location = new System.Drawing.Point(3, 3);
        panel2.Name = "panel2";
        panel2.Size = new System.Drawing.Size(1329, 641);
        panel2.TabIndex = 5;
        // 
        // gb_weatherControl
        // 
        gb_weatherControl.Controls.Add(chb_SendWeather);
        gb_weatherControl.Controls.Add(pg_weatherOptions);
        gb_weatherControl.Controls.Add(btn_ClearLastMeasurementTime);
        gb_weatherControl.Location = new System.Drawing.Point(2, 1);
        gb_weatherControl.Margin = new System.Windows.Forms.Padding(2, 1, 2, 1);
        gb_weatherControl.Name = "gb_weatherControl";
        gb_weatherControl.Padding = new System.Windows.Forms.Padding(2, 1, 2, 1);
        gb_weatherControl.Size = new System.Drawing.Size(283, 148);
        gb_weatherControl.TabIndex = 5;
        gb_weatherControl.TabStop = false;
        gb_weatherControl.Text = "Control";
        // 
        // chb_SendWeather
        // 
        chb_SendWeather.Location = new System.Drawing.Point(42, 70);
        chb_SendWeather.Name = "chb_SendWeather";
        chb_SendWeather.Padding = new System.Windows.Forms.Padding(4);
        chb_SendWeather.Size = new System.Drawing.Size(180, 16);
        chb_SendWeather.TabIndex = 41;
        chb_SendWeather.Text = "Send Weather Information";
        chb_SendWeather.UseVisualStyleBackColor = true;
        // 
        // pg_weatherOptions
        // 
        pg_weatherOptions.Dock = System.Windows.Forms.DockStyle.Top;
        pg_weatherOptions.GridLinesColor = System.Drawing.Color.WhiteSmoke;
        pg_weatherOptions.Location = new System.Drawing.Point(2, 17);
        pg_weatherOptions.Name = "pg_weatherOptions";
        pg_weatherOptions.PropertySort = DevComponents.DotNetBar.ePropertySort.Categorized;
        pg_weatherOptions.Size = new System.Drawing.Size(279, 36);
        pg_weatherOptions.TabIndex = 41;
        pg_weatherOptions.Text = "advPropertyGrid1";
        pg_weatherOptions.ToolbarVisible = false;
        // 
        // btn_ClearLastMeasurementTime
        // 
        btn_ClearLastMeasurementTime.Location = new System.Drawing.Point(42, 101);
        btn_ClearLastMeasurementTime.Name = "btn_ClearLastMeasurementTime";
        btn_ClearLastMeasurementTime.Size = new System.Drawing.Size(182, 23);
        btn_ClearLastMeasurementTime.TabIndex = 1;
        btn_ClearLastMeasurementTime.Text = "Clear last measurement time";
        btn_ClearLastMeasurementTime.UseVisualStyleBackColor = true;
        // 
        // tabPage4
        // 
        tabPage4.Controls.Add(panel1);
        tabPage4.Location = new System.Drawing.Point(4, 24);
        tabPage4.Margin = new System.Windows.Forms.Padding(2, 1, 2, 1);
        tabPage4.Name = "tabPage4";
        tabPage4.Padding = new System.Windows.Forms.Padding(2, 1, 2, 1);
        tabPage4.Size = new System.Drawing.Size(1335, 647);
        tabPage4.TabIndex = 3;
        tabPage4.Text = "Advanced";
        tabPage4.UseVisualStyleBackColor = true;
        // 
        // panel1
        // 
        panel1.AutoScroll = true;
        panel1.Controls.Add(gb_advancedFeatures);
        panel1.Controls.Add(gb_advancedOptions);
        panel1.Dock = System.Windows.Forms.DockStyle.Fill;
        panel1.Location = new System.Drawing.Point(2, 1);
        panel1.Name = "panel1";
        panel1.Size = new System.Drawing.Size(1331, 645);
        panel1.TabIndex = 16;
        // 
        // gb_advancedFeatures
        // 
        gb_advancedFeatures.Controls.Add(btn_LoadEventCarData);
        gb_advancedFeatures.Location = new System.Drawing.Point(3, 488);
        gb_advancedFeatures.Name = "gb_advancedFeatures";
        gb_advancedFeatures.Size = new System.Drawing.Size(650, 59);
        gb_advancedFeatures.TabIndex = 16;
        gb_advancedFeatures.TabStop = false;
        gb_advancedFeatures.Text = "Advanced Features";
        gb_advancedFeatures.Visible = false;
        // 
        // btn_LoadEventCarData
        // 
        btn_LoadEventCarData.Location = new System.Drawing.Point(6, 22);
        btn_LoadEventCarData.Name = "btn_LoadEventCarData";
        btn_LoadEventCarData.Size = new System.Drawing.Size(133, 23);
        btn_LoadEventCarData.TabIndex = 15;
        btn_LoadEventCarData.Text = "Load Event Data";
        btn_LoadEventCarData.UseVisualStyleBackColor = true;
        btn_LoadEventCarData.Click += btn_LoadEventCarData_Click;
        // 
        // gb_advancedOptions
        // 
        gb_advancedOptions.Controls.Add(pg_advancedOptions);
        gb_advancedOptions.Location = new System.Drawing.Point(3, 3);
        gb_advancedOptions.Name = "gb_advancedOptions";
        gb_advancedOptions.Size = new System.Drawing.Size(650, 482);
        gb_advancedOptions.TabIndex = 14;
        gb_advancedOptions.TabStop = false;
        gb_advancedOptions.Text = "Advanced Options";
        // 
        // pg_advancedOptions
        // 
        pg_advancedOptions.AutoScroll = true;
        pg_advancedOptions.Dock = System.Windows.Forms.DockStyle.Fill;
        pg_advancedOptions.GridLinesColor = System.Drawing.Color.WhiteSmoke;
        pg_advancedOptions.Location = new System.Drawing.Point(3, 19);
        pg_advancedOptions.Name = "pg_advancedOptions";
        pg_advancedOptions.PropertySort = DevComponents.DotNetBar.ePropertySort.Alphabetical;
        pg_advancedOptions.Size = new System.Drawing.Size(644, 460);
        pg_advancedOptions.TabIndex = 0;
        pg_advancedOptions.Text = "advPropertyGrid1";
        pg_advancedOptions.ToolbarVisible = false;
        // 
        // csd_Telemetry
        // 
        csd_Telemetry.AutoSize = true;
        csd_Telemetry.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        csd_Telemetry.Location = new System.Drawing.Point(5, 21);
        csd_Telemetry.Margin = new System.Windows.Forms.Padding(2);
        csd_Telemetry.Name = "csd_Telemetry";
        csd_Telemetry.Size = new System.Drawing.Size(26, 17);
        csd_Telemetry.TabIndex = 14;
        // 
        // lbl_telemetryConnectionStatus
        // 
        lbl_telemetryConnectionStatus.AutoSize = true;
        lbl_telemetryConnectionStatus.Location = new System.Drawing.Point(5, 23);
        lbl_telemetryConnectionStatus.Name = "lbl_telemetryConnectionStatus";
        lbl_telemetryConnectionStatus.Size = new System.Drawing.Size(106, 15);
        lbl_telemetryConnectionStatus.TabIndex = 0;
        lbl_telemetryConnectionStatus.Text = "Telem Connection:";
        lbl_telemetryConnectionStatus.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // gb_dmiStatus
        // 
        gb_dmiStatus.Controls.Add(panel8);
        gb_dmiStatus.Controls.Add(panel7);
        gb_dmiStatus.Controls.Add(panel6);
        gb_dmiStatus.Controls.Add(panel5);
        gb_dmiStatus.Dock = System.Windows.Forms.DockStyle.Top;
        gb_dmiStatus.Location = new System.Drawing.Point(2, 2);
        gb_dmiStatus.Name = "gb_dmiStatus";
        gb_dmiStatus.Padding = new System.Windows.Forms.Padding(0);
        gb_dmiStatus.Size = new System.Drawing.Size(1343, 64);
        gb_dmiStatus.TabIndex = 1;
        gb_dmiStatus.TabStop = false;
        gb_dmiStatus.Text = "Status";
        // 
        // panel8
        // 
        panel8.AutoSize = true;
        panel8.BackColor = System.Drawing.Color.Transparent;
        panel8.Controls.Add(csd_sendWeather);
        panel8.Controls.Add(csd_Telemetry);
        panel8.Dock = System.Windows.Forms.DockStyle.Left;
        panel8.Location = new System.Drawing.Point(268, 16);
        panel8.Name = "panel8";
        panel8.Size = new System.Drawing.Size(35, 48);
        panel8.TabIndex = 47;
        // 
        // csd_sendWeather
        // 
        csd_sendWeather.AutoSize = true;
        csd_sendWeather.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        csd_sendWeather.Location = new System.Drawing.Point(5, -2);
        csd_sendWeather.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        csd_sendWeather.Name = "csd_sendWeather";
        csd_sendWeather.Size = new System.Drawing.Size(26, 17);
        csd_sendWeather.TabIndex = 15;
        // 
        // panel7
        // 
        panel7.AutoSize = true;
        panel7.BackColor = System.Drawing.Color.Transparent;
        panel7.Controls.Add(lbl_sendingWeather);
        panel7.Controls.Add(lbl_telemetryConnectionStatus);
        panel7.Dock = System.Windows.Forms.DockStyle.Left;
        panel7.Location = new System.Drawing.Point(154, 16);
        panel7.Name = "panel7";
        panel7.Size = new System.Drawing.Size(114, 48);
        panel7.TabIndex = 46;
        // 
        // lbl_sendingWeather
        // 
        lbl_sendingWeather.AutoSize = true;
        lbl_sendingWeather.Location = new System.Drawing.Point(11, 0);
        lbl_sendingWeather.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
        lbl_sendingWeather.Name = "lbl_sendingWeather";
        lbl_sendingWeather.Size = new System.Drawing.Size(100, 15);
        lbl_sendingWeather.TabIndex = 42;
        lbl_sendingWeather.Text = "Sending Weather:";
        lbl_sendingWeather.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // panel6
        // 
        panel6.AutoSize = true;
        panel6.BackColor = System.Drawing.Color.Transparent;
        panel6.Controls.Add(csd_DM);
        panel6.Controls.Add(csd_SendTiming);
        panel6.Dock = System.Windows.Forms.DockStyle.Left;
        panel6.Location = new System.Drawing.Point(121, 16);
        panel6.Name = "panel6";
        panel6.Size = new System.Drawing.Size(33, 48);
        panel6.TabIndex = 45;
        // 
        // csd_DM
        // 
        csd_DM.AutoSize = true;
        csd_DM.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        csd_DM.Location = new System.Drawing.Point(5, -2);
        csd_DM.Margin = new System.Windows.Forms.Padding(2);
        csd_DM.Name = "csd_DM";
        csd_DM.Size = new System.Drawing.Size(26, 17);
        csd_DM.TabIndex = 40;
        // 
        // csd_SendTiming
        // 
        csd_SendTiming.AutoSize = true;
        csd_SendTiming.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        csd_SendTiming.Location = new System.Drawing.Point(5, 21);
        csd_SendTiming.Margin = new System.Windows.Forms.Padding(2);
        csd_SendTiming.Name = "csd_SendTiming";
        csd_SendTiming.Size = new System.Drawing.Size(26, 17);
        csd_SendTiming.TabIndex = 41;
        // 
        // panel5
        // 
        panel5.AutoSize = true;
        panel5.BackColor = System.Drawing.Color.Transparent;
        panel5.Controls.Add(lbl_SendingTimingInfo);
        panel5.Controls.Add(lbl_DMConnection);
        panel5.Dock = System.Windows.Forms.DockStyle.Left;
        panel5.Location = new System.Drawing.Point(0, 16);
        panel5.Name = "panel5";
        panel5.Size = new System.Drawing.Size(121, 48);
        panel5.TabIndex = 44;
        // 
        // lbl_SendingTimingInfo
        // 
        lbl_SendingTimingInfo.AutoSize = true;
        lbl_SendingTimingInfo.Location = new System.Drawing.Point(1, 23);
        lbl_SendingTimingInfo.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
        lbl_SendingTimingInfo.Name = "lbl_SendingTimingInfo";
        lbl_SendingTimingInfo.Size = new System.Drawing.Size(117, 15);
        lbl_SendingTimingInfo.TabIndex = 43;
        lbl_SendingTimingInfo.Text = "Sending Timing Info:";
        lbl_SendingTimingInfo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // lbl_DMConnection
        // 
        lbl_DMConnection.AutoSize = true;
        lbl_DMConnection.Location = new System.Drawing.Point(3, 0);
        lbl_DMConnection.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
        lbl_DMConnection.Name = "lbl_DMConnection";
        lbl_DMConnection.Size = new System.Drawing.Size(115, 15);
        lbl_DMConnection.TabIndex = 42;
        lbl_DMConnection.Text = "HH DM Connection:";
        lbl_DMConnection.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // DMIControlWindow
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        BackColor = System.Drawing.SystemColors.Window;
        BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        Controls.Add(tabControl1);
        Controls.Add(gb_dmiStatus);
        Name = "DMIControlWindow";
        Padding = new System.Windows.Forms.Padding(2);
        Size = new System.Drawing.Size(1347, 743);
        tabControl1.ResumeLayout(false);
        tabPage1.ResumeLayout(false);
        panel4.ResumeLayout(false);
        gb_ContextSelection.ResumeLayout(false);
        gb_ContextSelection.PerformLayout();
        tabControl2.ResumeLayout(false);
        tabPage8.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)dgv_CarCorrelation).EndInit();
        tabPage5.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)dgv_DriverCorrelation).EndInit();
        tabPage6.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)dgv_SectorCorrelation).EndInit();
        tabPage7.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)dgv_SpeedTrapCorrelation).EndInit();
        gb_dmiControl.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)pg_dmiOptions).EndInit();
        gb_DMI.ResumeLayout(false);
        gb_DMI.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)pg_autoDmi).EndInit();
        ((System.ComponentModel.ISupportInitialize)dgv_SessionCorrelation).EndInit();
        tabPage2.ResumeLayout(false);
        panel3.ResumeLayout(false);
        gb_telemetryOptions.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)pg_telemetryParameters).EndInit();
        gb_telemetryCarChannels.ResumeLayout(false);
        gb_telemetryCarChannels.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)dgv_Telemetry).EndInit();
        tabPage3.ResumeLayout(false);
        panel2.ResumeLayout(false);
        gb_weatherControl.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)pg_weatherOptions).EndInit();
        tabPage4.ResumeLayout(false);
        panel1.ResumeLayout(false);
        gb_advancedFeatures.ResumeLayout(false);
        gb_advancedOptions.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)pg_advancedOptions).EndInit();
        gb_dmiStatus.ResumeLayout(false);
        gb_dmiStatus.PerformLayout();
        panel8.ResumeLayout(false);
        panel8.PerformLayout();
        panel7.ResumeLayout(false);
        panel7.PerformLayout();
        panel6.ResumeLayout(false);
        panel6.PerformLayout();
        panel5.ResumeLayout(false);
        panel5.PerformLayout();
        ResumeLayout(false);
    }

    #endregion

}
