using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Reads the entries of a Password Safe (version 3, .psafe3) database: the passphrase is stretched with SHA-256,
    /// the record keys are decrypted with Twofish and the fields of the records with Twofish in CBC mode.
    /// </summary>
    public class PasswordSafeReader
    {
        #region Constants
        private const int BLOCK_SIZE = 16;
        private const byte FIELD_UUID = 0x01;
        private const byte FIELD_GROUP = 0x02;
        private const byte FIELD_TITLE = 0x03;
        private const byte FIELD_USERNAME = 0x04;
        private const byte FIELD_PASSWORD = 0x06;
        private const byte FIELD_END = 0xFF;

        private static readonly byte[] Tag = Encoding.ASCII.GetBytes("PWS3");
        private static readonly byte[] EndOfFile = Encoding.ASCII.GetBytes("PWS3-EOFPWS3-EOF");
        #endregion

        #region Fields
        private readonly List<PasswordSafeEntry> entries = new List<PasswordSafeEntry>();
        #endregion

        #region Constructors
        public PasswordSafeReader(string database, string passphrase)
        {
            this.Read(File.ReadAllBytes(database), passphrase ?? string.Empty);
        }
        #endregion

        #region Properties
        public IEnumerable<PasswordSafeEntry> Entries => this.entries;
        #endregion

        #region Methods
        public string GetPassword(string uuid)
        {
            return this.Find(uuid)?.Password;
        }

        public string GetUserName(string uuid)
        {
            return this.Find(uuid)?.UserName;
        }

        private PasswordSafeEntry Find(string uuid)
        {
            return this.entries.FirstOrDefault(entry => string.Equals(entry.Uuid, uuid, StringComparison.OrdinalIgnoreCase));
        }

        private void Read(byte[] data, string passphrase)
        {
            if (data.Length < 152 || !data.Take(4).SequenceEqual(Tag))
                throw new InvalidDataException("The file is not a Password Safe 3 database.");

            var salt = Slice(data, 4, 32);
            var iterations = BitConverter.ToUInt32(data, 36);
            var stretchedKey = StretchKey(Encoding.UTF8.GetBytes(passphrase), salt, iterations);

            using (var sha = SHA256.Create())
            {
                if (!sha.ComputeHash(stretchedKey).SequenceEqual(Slice(data, 40, 32)))
                    throw new CryptographicException("The passphrase of the Password Safe database is incorrect.");
            }

            var recordKey = DecryptEcb(stretchedKey, Slice(data, 72, 32));
            var iv = Slice(data, 136, BLOCK_SIZE);

            var end = IndexOf(data, EndOfFile, 152);
            if (end < 0)
                throw new InvalidDataException("The Password Safe database is truncated.");

            var fields = DecryptCbc(recordKey, iv, Slice(data, 152, end - 152));
            this.ParseFields(fields);
        }

        private void ParseFields(byte[] fields)
        {
            var position = 0;
            var inHeader = true;
            var current = new PasswordSafeEntry();

            while (position + 5 <= fields.Length)
            {
                var length = BitConverter.ToInt32(fields, position);
                var type = fields[position + 4];
                if (length < 0 || position + 5 + length > fields.Length)
                    break;

                var value = Slice(fields, position + 5, length);
                position += length <= BLOCK_SIZE - 5 ? BLOCK_SIZE : BLOCK_SIZE + ((length - (BLOCK_SIZE - 5) + BLOCK_SIZE - 1) / BLOCK_SIZE) * BLOCK_SIZE;

                if (inHeader)
                {
                    inHeader = type != FIELD_END;
                    continue;
                }

                switch (type)
                {
                    case FIELD_UUID:
                        current.Uuid = BitConverter.ToString(value).Replace("-", string.Empty).ToLowerInvariant();
                        break;
                    case FIELD_GROUP:
                        current.Group = Encoding.UTF8.GetString(value);
                        break;
                    case FIELD_TITLE:
                        current.Title = Encoding.UTF8.GetString(value);
                        break;
                    case FIELD_USERNAME:
                        current.UserName = Encoding.UTF8.GetString(value);
                        break;
                    case FIELD_PASSWORD:
                        current.Password = Encoding.UTF8.GetString(value);
                        break;
                    case FIELD_END:
                        this.entries.Add(current);
                        current = new PasswordSafeEntry();
                        break;
                }
            }
        }

        private static byte[] StretchKey(byte[] passphrase, byte[] salt, uint iterations)
        {
            using (var sha = SHA256.Create())
            {
                var key = sha.ComputeHash(passphrase.Concat(salt).ToArray());
                for (uint i = 0; i < iterations; i++)
                    key = sha.ComputeHash(key);

                return key;
            }
        }

        private static byte[] DecryptEcb(byte[] key, byte[] data)
        {
            var engine = new TwofishEngine();
            engine.Init(false, new KeyParameter(key));

            var result = new byte[data.Length];
            for (var offset = 0; offset < data.Length; offset += BLOCK_SIZE)
                engine.ProcessBlock(data, offset, result, offset);

            return result;
        }

        private static byte[] DecryptCbc(byte[] key, byte[] iv, byte[] data)
        {
            var cipher = new CbcBlockCipher(new TwofishEngine());
            cipher.Init(false, new ParametersWithIV(new KeyParameter(key), iv));

            var result = new byte[data.Length - data.Length % BLOCK_SIZE];
            for (var offset = 0; offset < result.Length; offset += BLOCK_SIZE)
                cipher.ProcessBlock(data, offset, result, offset);

            return result;
        }

        private static byte[] Slice(byte[] data, int offset, int length)
        {
            var result = new byte[length];
            Array.Copy(data, offset, result, 0, length);
            return result;
        }

        private static int IndexOf(byte[] data, byte[] pattern, int start)
        {
            for (var i = start; i <= data.Length - pattern.Length; i += BLOCK_SIZE)
            {
                if (data.Skip(i).Take(pattern.Length).SequenceEqual(pattern))
                    return i;
            }

            return -1;
        }
        #endregion
    }
}
