/*
 * Checks, through a real MainForm, how SetDatabaseInformation turns registry values under the
 * options key into the connection that ProvideConnectionString gives each engine, and how the
 * Details button resizes the form. The registry test replaces the key's values with one set for
 * each case, builds a new form for each, and restores the values that were there before in
 * finally.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using TransferEng;
using Xunit;

namespace NDDFLoader.Tests
{
    public class MainFormTests
    {
        /// <summary>
        /// The path is relative to HKEY_CURRENT_USER, and CreateSubKey opens the key when it exists
        /// and creates it otherwise.
        /// </summary>
        private const string OptionsKey = @"Software\LanroRix\WaspLabeler db Tracker\Options";

        /// <summary>
        /// Replaces the key's values with the given name and value pairs.
        /// </summary>
        private static void SetValues(RegistryKey key, string[] values)
        {
            // GetValueNames returns an array, so deleting values while looping over it is fine.
            foreach (string sName in key.GetValueNames())
            {
                key.DeleteValue(sName);
            }
            // values alternates name and value; an odd length throws at the last name.
            for (int i = 0; i < values.Length; i += 2)
            {
                key.SetValue(values[i], values[i + 1]);
            }
        }

        /// <summary>
        /// The connection that each engine is handed, for the given registry values.
        /// </summary>
        private static TranslationArgs Provide(RegistryKey key, params string[] values)
        {
            SetValues(key, values);
            using (MainForm form = new MainForm())
            {
                form.SetDatabaseInformation();
                TranslationArgs args = new TranslationArgs();
                form.ProvideConnectionString(args);
                return args;
            }
        }

        [Fact]
        public void SettingsComeFromTheRegistry()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(OptionsKey))
            {
                // Values are saved as alternating name and text, the shape SetValues takes, so any
                // value that was not a string comes back as one.
                List<string> saved = new List<string>();
                foreach (string sName in key.GetValueNames())
                {
                    saved.Add(sName);
                    saved.Add(key.GetValue(sName).ToString());
                }
                try
                {
                    // The stored password is in the stand-in's cipher, ROT13.
                    TranslationArgs args = Provide(key, "Server", "dbhost", "Database", "dbNdc",
                        "User", "loader", "Password", "frperg");
                    Assert.StartsWith("data source=dbhost;", args.ConnectionString);
                    Assert.EndsWith("user id=loader;pwd=secret;", args.ConnectionString);
                    Assert.Equal("dbNdc", args.DatabaseName);

                    // "yEs" in mixed case still selects integrated security, and the login is then
                    // left out.
                    args = Provide(key, "Server", "dbhost", "User", "loader", "Integrated Security", "yEs");
                    Assert.EndsWith("Integrated Security=SSPI;", args.ConnectionString);
                    Assert.DoesNotContain("loader", args.ConnectionString);

                    // With no values at all, the connection falls back to the defaults checked
                    // below.
                    args = Provide(key);
                    Assert.StartsWith(@"data source=(local)\waspdbexpress;", args.ConnectionString);
                    // The expected password is passed through the same Decrypt, so this holds
                    // whatever the stub's cipher returns.
                    Assert.EndsWith("user id=sa;pwd=" + Wasp.Utility.WaspCrypt.Decrypt("DEFAULT_PASSWORD") + ";", args.ConnectionString);
                    Assert.Equal("dbTracker", args.DatabaseName);
                }
                finally
                {
                    SetValues(key, saved.ToArray());
                }
            }
        }

        [Fact]
        public void DetailsShowsAndHidesTheCounts()
        {
            using (MainForm form = new MainForm())
            {
                Button btnDetail = (Button)typeof(MainForm).GetField("btnDetail", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                // OnClick is protected and raises Click on a form that is not shown, where
                // PerformClick would do nothing because the button cannot be selected.
                MethodInfo onClick = typeof(Button).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance);
                Assert.Equal(150, form.Height);

                onClick.Invoke(btnDetail, new object[] { EventArgs.Empty });
                Assert.Equal(500, form.Height);
                Assert.Equal("Details <<", btnDetail.Text);

                // A second click toggles the form back to its collapsed height and label.
                onClick.Invoke(btnDetail, new object[] { EventArgs.Empty });
                Assert.Equal(150, form.Height);
                Assert.Equal("Details >>", btnDetail.Text);
            }
        }
    }
}
