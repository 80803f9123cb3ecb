/*
 * Installs, finds and checks the X.509 certificates that ELM transmission relies on, using the
 * Windows certificate stores. InstallCertificatesUser and InstallCertificatesMachine first remove
 * certificates with fixed thumbprints. They then import the distributor certificate into
 * TrustedPeople, the CA certificate into AuthRoot and the .p12 client certificate with its private
 * key into My, and pass the results to SettingsUi. The distributor and client certificates live in
 * static fields, so every instance sees the results of the last install in the process.
 * CheckCertificateInstallation later searches the stores chosen by the saved client certificate
 * location for matching subject text, and StoreDialog wraps the native picker used by the Choose
 * methods.
 */
using ELMStart.View;
using Swissdec.Elm;
using Swissdec.Elm.Transmitter;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
namespace ELMStart.ELM
{
    public class CertificatesHandler
    {
        /// <summary>
        /// Paths are built from the executable's folder, so the Cert folder must sit beside the
        /// program; the .p12 file is the one imported with a password and key storage flags.
        /// </summary>
        public String FileDistributorCrt { get; } = Application.StartupPath + "\\Cert\\Distributor.crt";
        public String FileSwissdecCaCrt { get; } = Application.StartupPath + "\\Cert\\Cytarel ONE Start-swissdecCA.crt";
        public String FileStartPrivateCrt { get; } = Application.StartupPath + "\\Cert\\Cytarel ONE Start.p12";

        //field
        private static X509Certificate2 distributorCert = null;
        /// <summary>
        /// Static like distributorCert, so a value set by InstallCertificates on one instance is
        /// returned by Get_ methods on any other; both stay null until an install finds their
        /// files.
        /// </summary>
        private static X509Certificate2 clientCert = null;
        private static String passwordStartPrivate = String.Empty;
        /// <summary>
        /// Index 0 is used for the bundled .p12 file name and index 1 for any other name; see
        /// GetCertificatePassword.
        /// </summary>
        private static string[] swissdecPwdP12 = { "<P12_PASSWORD>", "<TEST_P12_PASSWORD>" };

        public CertificatesHandler()
        {
            // Every construction resets the shared password to the first entry, even if an earlier
            // install had chosen the second.
            passwordStartPrivate = swissdecPwdP12[0];
        }


        /// <summary>
        /// Only the distributor and client checks run here, and true needs both. Any exception,
        /// such as a store that cannot be opened, is shown in a message box and counts as not
        /// installed.
        /// </summary>
        public bool CheckCertificateInstallation()
        {
            try
            {
                // Short-circuits, so the client store is not opened when the distributor check
                // fails.
                if (!CheckDistributorCertInstallation()) return false;
                if (!CheckClientCertInstallation()) return false;
            }
            catch (Exception eEx)
            {
                MessageBox.Show(Form.ActiveForm, eEx.Message, ELMStart.Properties.Strings.txtError, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            return true;
        }


        /// <summary>
        /// Opens up a win-dialog to allow the selection of the !Client! certificate.
        /// The selected certificate must have a private key.
        /// </summary>
        /// <returns></returns>
        public X509Certificate2 ChooseClientCertificate(StoreLocation certLocation)
        {
            X509Certificate2 mClientCert = null;
            // explore store for client certificate
            using (X509Store store = new X509Store(StoreName.My, certLocation))
            {
                // The store is opened read-only and only for the dialog's lifetime;
                // StoreDialog.SelectCertificate throws if the handle is not open.
                store.Open(OpenFlags.ReadOnly);
                StoreDialog dialog = new StoreDialog(store);

                // IntPtr.Zero as owner gives the dialog no parent window; cancelling yields null.
                mClientCert = dialog.SelectCertificate(System.IntPtr.Zero, "Select client certificate", "Client certificate");
            }

            // Cancel is passed back as null with no message.
            if (mClientCert == null) return null;

            // client certificate always needs a private key
            if (!mClientCert.HasPrivateKey)
            {
                // The choice is rejected rather than returned, so callers only ever get null or a
                // certificate that has a private key.
                MessageBox.Show(Form.ActiveForm, "Certificate has no private key associated", ELMStart.Properties.Strings.txtError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }

            return mClientCert;
        }

        /// <summary>
        /// Open up a dialog where the distributor certificate can be chosen ( distributor.crt )
        /// </summary>
        /// <returns></returns>
        public X509Certificate2 ChooseServiceCertificate()
        {
            X509Certificate2 serviceCert = null;
            // explore store for service certificate
            using (X509Store store = new X509Store(StoreName.TrustedPeople, StoreLocation.CurrentUser))
            {
                // Always reads the current user's TrustedPeople store, whatever location the
                // install used, and applies no private-key check.
                store.Open(OpenFlags.ReadOnly);
                StoreDialog dialog = new StoreDialog(store);

                serviceCert = dialog.SelectCertificate(IntPtr.Zero, "Select service certificate", "Service certificate");
            }

            return serviceCert;
        }

        /// <summary>
        /// Returns the certificate from the last InstallCertificates in this process, or null if
        /// none ran or the file was missing.
        /// </summary>
        public X509Certificate2 Get_DistributorCert()
        {
            return distributorCert;
        }

        public X509Certificate2 Get_ClientCert()
        {
            return clientCert;
        }

        public string GetCertificatePassword(string certificateFilename)
        {
            // An ordinal, case-sensitive comparison of the bare file name. Only the exact name
            // "Cytarel ONE Start.p12" gets the first password; every other name gets the second.
            if (certificateFilename.CompareTo("Cytarel ONE Start.p12") == 0)
            {
                return swissdecPwdP12[0];
            }
            else return swissdecPwdP12[1];
        }

#region Certificatemanagment

        /// <summary>
        /// Installs the certificates (for the current user)
        /// </summary>
        public void InstallCertificatesUser()
        {
            // Old certificates are removed before the new ones are imported, so the install does
            // not delete what it just added.
            UninstallOldCertificates(StoreLocation.CurrentUser);
            InstallCertificates(StoreLocation.CurrentUser);
        }

        /// <summary>
        /// Installs the certificates (for all users on the machine)
        /// </summary>
        public void InstallCertificatesMachine()
        {
            // A machine install also clears certificates from the current user's stores; see
            // UninstallOldCertificates.
            UninstallOldCertificates(StoreLocation.LocalMachine);
            InstallCertificates(StoreLocation.LocalMachine);
        }

        /// <summary>
        /// Installiert alle Zertifikate in den Zertifikatsspeicher, welche fuer die Uebertragung benoetigt werden
        /// </summary>
        /// <param name="storeLocation">Speicherort der Zertifikate</param>
        public void InstallCertificates(StoreLocation storeLocation)
        {
            // Install Distributor certificate.
            if (File.Exists(this.FileDistributorCrt))
            {
                // Each file is optional: a missing file skips its step and leaves the matching
                // static field unchanged, possibly null.
                distributorCert = ElmUtils.InstallCertificate(StoreName.TrustedPeople, storeLocation, this.FileDistributorCrt);
            }

            // Install Swissdec CA certificate
            if (File.Exists(this.FileSwissdecCaCrt))
            {
                // The returned certificate is not kept, so no getter can hand out the CA
                // certificate.
                ElmUtils.InstallCertificate(StoreName.AuthRoot, storeLocation, this.FileSwissdecCaCrt);
            }

            // Install Cytarel ONE Start.p12 certificate 
            if (File.Exists(this.FileStartPrivateCrt))
            {
                // FileStartPrivateCrt is fixed, so the bare name is always the bundled .p12 name
                // and GetCertificatePassword returns the first password.
                string filename = Path.GetFileName(FileStartPrivateCrt);
                passwordStartPrivate = GetCertificatePassword(filename);


                // For the machine store the key goes into the machine key container
                // (MachineKeySet) and is persisted (PersistKeySet); the user branch uses
                // UserKeySet instead.
                if (storeLocation.Equals(StoreLocation.LocalMachine))
                {
                    clientCert = ElmUtils.InstallCertificate(StoreName.My, storeLocation, this.FileStartPrivateCrt, passwordStartPrivate, X509KeyStorageFlags.PersistKeySet | X509KeyStorageFlags.MachineKeySet);
                    try
                    {
                        // A failure here is only logged and swallowed, so the certificate stays
                        // installed and the install goes on.
                        ElmUtils.AddAccessToCertificate(clientCert, "Domain Users");
                    }
                    catch (Exception ex)
                    {
                        // StreamWriter with a path overwrites Transmitter.log in the temp folder,
                        // so only the latest warning is kept.
                        using (StreamWriter w = new StreamWriter(Path.GetTempPath() + "Transmitter.log"))
                        {
                            w.WriteLine("Warning: Failed to set domain acess rights to certificate");
                            w.WriteLine(ex);
                        }
                    }
                }
                else
                {
                    clientCert = ElmUtils.InstallCertificate(StoreName.My, storeLocation, this.FileStartPrivateCrt, passwordStartPrivate, X509KeyStorageFlags.PersistKeySet | X509KeyStorageFlags.UserKeySet);
                }

            }
            // Both saves run even when no file was found, passing whatever the static fields hold:
            // null or a certificate from an earlier install.
            SettingsUi.SaveClientCertificate(clientCert, storeLocation);
            SettingsUi.SaveServiceCertificate(distributorCert);
        }

        /// <summary>
        /// Uninstalls outdated certificates 
        /// </summary>
        private void UninstallOldCertificates(StoreLocation location)
        {
            // The same fixed thumbprint is always removed from the current user's My store, and
            // from the machine's My store too for a machine install.
            ElmUtils.UninstallCertificate(StoreName.My, StoreLocation.CurrentUser, "4f8d4dd5d995c50f1b0150007f55cb7d3ede6ae9");
            if (location.Equals(StoreLocation.LocalMachine))
                ElmUtils.UninstallCertificate(StoreName.My, StoreLocation.LocalMachine, "4f8d4dd5d995c50f1b0150007f55cb7d3ede6ae9");

            // Only a machine install clears two more fixed thumbprints from the current user's
            // TrustedPeople and AuthRoot stores.
            if (location.Equals(StoreLocation.LocalMachine))
            {
                ElmUtils.UninstallCertificate(StoreName.TrustedPeople, StoreLocation.CurrentUser, "9a276e8669d584d2a4272864179fbcf3a3b0a541");
                ElmUtils.UninstallCertificate(StoreName.AuthRoot, StoreLocation.CurrentUser, "9bd295d3fd221045b473b5348b87bc408fcc0fde");
            }
        }


#endregion

#region CertificateChecking

        private bool CheckDistributorCertInstallation()
        {
            // A plain substring test on Subject, so the component order and spacing must match
            // exactly how the store formats the name.
            string CompareString = "C=CH, O=Swissdec, CN=Distributor";
            // Distributor certificate, in the store of the last install
            using (X509Store store = new X509Store(StoreName.TrustedPeople, Program.ELMMain.Cfg.GetClientCertificateLocation()))
            {
                store.Open(OpenFlags.ReadOnly);
                // Walks every certificate and returns on the first hit; an empty store gives
                // false.
                var certCol = store.Certificates.GetEnumerator();
                while (certCol.MoveNext())
                {
                    if (certCol.Current.Subject.Contains(CompareString)) return true;
                }
            }
            return false;
        }

        private bool CheckSwissdecCACertInstallation()
        {
            // Looks only in the current user's CertificateAuthority store, whatever location is
            // configured.
            string CompareString = "OU=Swissdec Transmitter Certificate Authority";

            // Swissdec CA
            using (X509Store store = new X509Store(StoreName.CertificateAuthority, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadOnly);
                var certCol = store.Certificates.GetEnumerator();
                while (certCol.MoveNext())
                {
                    if (certCol.Current.Subject.Contains(CompareString)) return true;
                }
            }
            return false;
        }

        private bool CheckClientCertInstallation()
        {
            // Substring match, so any subject that contains this CN counts, including longer names
            // that begin with it.
            string CompareString = "CN=Cytarel ONE Start";

            // A stored ClientCertLocation of "1" selects CurrentUser; the default "0" or any other
            // value selects LocalMachine.
            StoreLocation certLocation = Program.ELMMain.Cfg.GetClientCertificateLocation();

            // Client certificate Cytarel ONE Start
            using (X509Store store = new X509Store(StoreName.My, certLocation))
            {
                store.Open(OpenFlags.ReadOnly);
                var certCol = store.Certificates.GetEnumerator();
                while (certCol.MoveNext())
                {
                    if (certCol.Current.Subject.Contains(CompareString)) return true;
                }
            }

            return false;
        }
        #endregion

        /// <summary>
        /// Starts in the Cert folder beside the executable and returns the full chosen path, or an
        /// empty string (not null) on cancel.
        /// </summary>
        private string SelectCertificateFile(string filter)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.InitialDirectory = Application.StartupPath + "\\Cert";
            dialog.Filter = filter;

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                return dialog.FileName;
            }
            else
            {
                return String.Empty;
            }
        }

    }

    /// <summary>
    /// Shows the native certificate picker from cryptui over an X509Store that the caller opens,
    /// owns and disposes; the store must stay open while SelectCertificate runs.
    /// </summary>
    public class StoreDialog
    {
        private readonly X509Store store;

        /// <summary>
        /// The Unicode charset matches the wide-string form of the function; the return value is a
        /// native certificate context, zero when nothing was chosen.
        /// </summary>
        [DllImport("cryptui", SetLastError = true, CharSet = CharSet.Unicode)]
        internal static extern IntPtr CryptUIDlgSelectCertificateFromStore(IntPtr hCertStore, IntPtr hwnd, string pwszTitle, string pwszDisplayString, uint dwDontUseColumn, uint dwFlags, IntPtr pvReserved);

        public StoreDialog(X509Store store)
        {
            this.store = store;
        }

        public X509Certificate2 SelectCertificate(IntPtr hwnd, string title, string displayString)
        {
            // StoreHandle stays zero until Open has been called, so a store that was never opened
            // throws here instead of reaching native code.
            if (store.StoreHandle == IntPtr.Zero)
            {
                throw new InvalidOperationException("X509Certificate2: Store is not open");
            }
            // Zero for the column and flag arguments shows all columns with default behaviour.
            IntPtr ptr = CryptUIDlgSelectCertificateFromStore(store.StoreHandle, hwnd, title, displayString, 0, 0, IntPtr.Zero);
            if (ptr != IntPtr.Zero)
            {
                // Builds the managed certificate from the native context the dialog returned.
                return new X509Certificate2(ptr);
            }

            return null;
        }
    }
}
