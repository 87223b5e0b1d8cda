// Stand-in for the VMS SDK (namespaces VideoOS.Platform.SDK.UI.LoginDialog and .UI), which
// can't be had here: a plain login form that asks for the server address, user and password,
// and a plain picker that lists the site's items.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace VideoOS.Platform.SDK.UI.LoginDialog
{
    public class DialogLoginForm : Form
    {
        private readonly Action<bool> _loginResult;
        private readonly TextBox _address = new TextBox { Left = 110, Top = 15, Width = 250 };
        private readonly TextBox _user = new TextBox { Left = 110, Top = 45, Width = 250 };
        private readonly TextBox _password = new TextBox { Left = 110, Top = 75, Width = 250, UseSystemPasswordChar = true };
        private readonly CheckBox _basic = new CheckBox { Left = 110, Top = 105, Width = 250, Text = "Basic authentication", Checked = true };
        private readonly Label _status = new Label { Left = 15, Top = 170, Width = 345, Height = 35, ForeColor = Color.DarkRed };
        private bool _connected;

        public DialogLoginForm(Action<bool> loginResult)
        {
            _loginResult = loginResult;
            Text = "Log in";
            ClientSize = new Size(380, 210);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(new Label { Left = 15, Top = 18, Width = 90, Text = "Server address" });
            Controls.Add(new Label { Left = 15, Top = 48, Width = 90, Text = "User name" });
            Controls.Add(new Label { Left = 15, Top = 78, Width = 90, Text = "Password" });
            Button connect = new Button { Left = 200, Top = 135, Width = 75, Text = "Connect" };
            Button cancel = new Button { Left = 285, Top = 135, Width = 75, Text = "Close" };
            connect.Click += (s, e) => Connect();
            cancel.Click += (s, e) => Close();
            Controls.AddRange(new Control[] { _address, _user, _password, _basic, connect, cancel, _status });
            AcceptButton = connect;
            CancelButton = cancel;
        }

        private void Connect()
        {
            try
            {
                Uri uri = new Uri(_address.Text.Trim());
                global::VideoOS.Platform.SDK.Environment.AddServer(uri, global::VideoOS.Platform.Login.Util.BuildCredentialCache(uri, _user.Text, _password.Text, _basic.Checked ? "Basic" : "Negotiate"), false);
                global::VideoOS.Platform.SDK.Environment.Login(uri, false);
                global::VideoOS.Platform.SDK.Environment.LoadConfiguration(uri);
                _connected = true;
                Close();
            }
            catch (Exception e)
            {
                _status.Text = e.Message;
            }
        }

        // Reports the outcome once, when the form closes.
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            _loginResult(_connected);
        }
    }
}

namespace VideoOS.Platform.UI
{
    public class ItemPickerForm : Form
    {
        private readonly TreeView _tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };

        public ItemPickerForm()
        {
            Text = "Select item";
            ClientSize = new Size(360, 420);
            StartPosition = FormStartPosition.CenterParent;
            Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 40 };
            Button ok = new Button { Text = "OK", Left = 190, Top = 8, Width = 75 };
            Button cancel = new Button { Text = "Cancel", Left = 275, Top = 8, Width = 75, DialogResult = DialogResult.Cancel };
            ok.Click += (s, e) => Accept();
            _tree.NodeMouseDoubleClick += (s, e) => { if (AutoAccept) { Accept(); } };
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);
            Controls.Add(_tree);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        // Double-clicking an item accepts it at once.
        public bool AutoAccept { get; set; }

        public Item SelectedItem { get; private set; }

        public void Init(List<Item> items)
        {
            _tree.Nodes.Clear();
            Add(_tree.Nodes, items);
            _tree.ExpandAll();
        }

        private static void Add(TreeNodeCollection nodes, List<Item> items)
        {
            foreach (Item item in items)
            {
                TreeNode node = nodes.Add(item.Name);
                node.Tag = item;
                Add(node.Nodes, item.GetChildren());
            }
        }

        private void Accept()
        {
            if (_tree.SelectedNode == null) { return; }
            SelectedItem = (Item)_tree.SelectedNode.Tag;
            DialogResult = DialogResult.OK;
        }
    }
}
