using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Client.Windows
{
    /// <summary>
    /// Makes a new RSA key pair for an SSH entry and shows its private key (PEM, PKCS#1) to be kept in the entry.
    /// </summary>
    public class SSHKeyGeneratorWindow : BaseModalDialog
    {
        #region Constants

        private const int DEFAULT_KEY_SIZE = 2048;
        private const int MIN_KEY_SIZE = 1024;
        private const int MAX_KEY_SIZE = 4096;

        #endregion

        #region Variables

        [Builder.Object] private readonly SpinButton spnKeySize;
        [Builder.Object] private readonly TextView txtPrivateKey;
        [Builder.Object] private readonly Button btnOk;

        private readonly Connection connection;

        #endregion

        #region Constructor

        public SSHKeyGeneratorWindow(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private SSHKeyGeneratorWindow(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("SSHKeyGeneratorWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.connection = connection;
            this.spnKeySize.SetRange(MIN_KEY_SIZE, MAX_KEY_SIZE);
            this.spnKeySize.SetIncrements(1024, 1024);
            this.spnKeySize.Value = DEFAULT_KEY_SIZE;
            this.btnOk.Sensitive = false;
        }

        #endregion

        #region Properties

        public bool PrivateKeyGenerated { get; private set; }

        public string PrivateKeyText { get; private set; }

        #endregion

        #region Methods

        private static string ToPem(RSAParameters key)
        {
            byte[] der;

            using (var stream = new MemoryStream())
            {
                var writer = new BinaryWriter(stream);
                WriteSequence(writer, new[] { new byte[] { 0 }, key.Modulus, key.Exponent, key.D, key.P, key.Q, key.DP, key.DQ, key.InverseQ });
                der = stream.ToArray();
            }

            var pem = new StringBuilder();
            pem.Append("-----BEGIN RSA PRIVATE KEY-----\n");
            string base64 = Convert.ToBase64String(der);

            for (int i = 0; i < base64.Length; i += 64)
            {
                pem.Append(base64, i, Math.Min(64, base64.Length - i)).Append('\n');
            }

            pem.Append("-----END RSA PRIVATE KEY-----");
            return pem.ToString();
        }

        private static void WriteSequence(BinaryWriter writer, byte[][] integers)
        {
            using (var content = new MemoryStream())
            {
                var contentWriter = new BinaryWriter(content);

                foreach (byte[] integer in integers)
                {
                    byte[] value = TrimInteger(integer);
                    contentWriter.Write((byte)0x02);
                    WriteLength(contentWriter, value.Length);
                    contentWriter.Write(value);
                }

                writer.Write((byte)0x30);
                WriteLength(writer, (int)content.Length);
                writer.Write(content.ToArray());
            }
        }

        private static byte[] TrimInteger(byte[] value)
        {
            int start = 0;

            while (start < value.Length - 1 && value[start] == 0)
            {
                start++;
            }

            bool needsPadding = (value[start] & 0x80) != 0;
            var result = new byte[value.Length - start + (needsPadding ? 1 : 0)];
            Array.Copy(value, start, result, needsPadding ? 1 : 0, value.Length - start);
            return result;
        }

        private static void WriteLength(BinaryWriter writer, int length)
        {
            if (length < 0x80)
            {
                writer.Write((byte)length);
                return;
            }

            var bytes = BitConverter.GetBytes(length);
            int count = length > 0xFFFFFF ? 4 : length > 0xFFFF ? 3 : length > 0xFF ? 2 : 1;
            writer.Write((byte)(0x80 | count));

            for (int i = count - 1; i >= 0; i--)
            {
                writer.Write(bytes[i]);
            }
        }

        #endregion

        #region UI Events

        private void OnGenerate(object sender, EventArgs args)
        {
            using (var rsa = new RSACryptoServiceProvider(this.spnKeySize.ValueAsInt))
            {
                try
                {
                    this.txtPrivateKey.Buffer.Text = ToPem(rsa.ExportParameters(true));
                    this.btnOk.Sensitive = true;
                }
                finally
                {
                    rsa.PersistKeyInCsp = false;
                }
            }
        }

        private void OnOk(object sender, EventArgs args)
        {
            this.PrivateKeyText = this.txtPrivateKey.Buffer.Text;
            this.PrivateKeyGenerated = !string.IsNullOrEmpty(this.PrivateKeyText);
            this.Respond(ResponseType.Ok);
        }

        private void OnCancel(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Cancel);
        }

        #endregion
    }
}
