/*
 * Converts a string to Base64 ciphertext and back, using a symmetric key derived from a password.
 * CamEncryptHelper builds a new CamEncrypt over RC2 for every call, so each call runs with the
 * field defaults. Encrypt and Decrypt follow the same steps: encode the password with
 * CurrentEncoding, zero the algorithm's IV, derive the key through ComputeHash with an empty salt,
 * and push the bytes through a CryptoStream into a MemoryStream. Text only decrypts correctly when
 * both sides use the same password, encoding, algorithm and hash names, iteration count and
 * provider type.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

using System.Linq;

namespace ELMStart.Helper
{
    public static class CamEncryptHelper
    {
        /// <summary>
        /// An empty password returns data unchanged. Any other password returns Base64 text that
        /// Decrypt turns back into data when given the same password.
        /// </summary>
        public static string Encrypt(string data, string password)
        {
            CamEncrypt<RC2CryptoServiceProvider> enc = new CamEncrypt<RC2CryptoServiceProvider>();

            return enc.Encrypt(data, password);
        }

 
        /// <summary>
        /// data64 must be Base64 text from Encrypt with the same password. Because the helper
        /// always uses the default settings, the two ends match.
        /// </summary>
        public static string Decrypt(string data64, string password)
        {
            CamEncrypt<RC2CryptoServiceProvider> enc = new CamEncrypt<RC2CryptoServiceProvider>();

            return enc.Decrypt(data64, password);
        }

    }


    /// <summary>
    /// The type argument is created through Activator.CreateInstance, so it needs a public
    /// parameterless constructor. The where-constraint does not enforce this, so a type without one
    /// fails only at run time.
    /// </summary>
    public class CamEncrypt<TSymetricAlgoProvider> where TSymetricAlgoProvider : SymmetricAlgorithm
    {
        public enum AlgoCompatibility
        {
            DSA = 13,
            RSA = 1
        };


        private string _AlgName = "RC2";
        private string _AlgHashName = "MD5";

        /// <summary>
        /// Passed to PasswordDeriveBytes as its iteration count. Changing it changes every derived
        /// key, so existing ciphertext can no longer be read.
        /// </summary>
        private int _HashItecationCount = 1;

        /// <summary>
        /// Cast to int and given to CspParameters as the provider type that is used while the key
        /// is derived.
        /// </summary>
        private AlgoCompatibility _Compatibility = AlgoCompatibility.RSA;
        private Encoding _CurrentEncoding = Encoding.UTF8;

        private CipherMode _Mode = CipherMode.CBC;


        /// <summary>
        /// Given to CryptDeriveKey as the key size. Zero leaves the choice of size to the provider
        /// for AlgName.
        /// </summary>
        private const int DEFAULTKEYSIZE = 0;


        public string AlgName
        {
            get { return _AlgName; }
            set { _AlgName = value; }
        }

        public string AlgHashName
        {
            get { return _AlgHashName; }
            set { _AlgHashName = value; }
        }

        public int HashItecationCount
        {
            get { return _HashItecationCount; }
            set { _HashItecationCount = value; }
        }



        public AlgoCompatibility Compatibility
        {
            get { return _Compatibility; }
            set { _Compatibility = value; }
        }

        public Encoding CurrentEncoding
        {
            get { return _CurrentEncoding; }
            set { _CurrentEncoding = value; }
        }

        public CipherMode Mode
        {
            get { return _Mode; }
            set { _Mode = value; }
        }



        protected byte[] GetBytes(string from)
        {
            return CurrentEncoding.GetBytes(from);
        }

        protected string GetString(byte[] from)
        {
            return CurrentEncoding.GetString(from);
        }



        /// <summary>
        /// Derives the cipher key from the password bytes. vectorIV goes to CryptDeriveKey together
        /// with the key request, so callers must set the final IV before they call this.
        /// </summary>
        protected byte[] ComputeHash(byte[] bytePassWord, byte[] salt, byte[] vectorIV)
        {
            var _csp = new CspParameters((int)Compatibility);

            using (var passDerive = new PasswordDeriveBytes(bytePassWord, salt, AlgHashName, HashItecationCount, _csp))
                return passDerive.CryptDeriveKey(AlgName, AlgHashName, DEFAULTKEYSIZE, vectorIV);
        }



        /// <summary>
        /// Creates an instance of the type argument and sets CBC on it before returning it.
        /// </summary>
        protected SymmetricAlgorithm CreateSymetricAlgo()
        {
            SymmetricAlgorithm ret = Activator.CreateInstance<TSymetricAlgoProvider>();

            ret.Mode = CipherMode.CBC;

            return ret;
        }


        /// <summary>
        /// Returns a new zero-filled array of the same length and leaves the input untouched. The
        /// callers use it to give the algorithm an all-zero IV of the right size.
        /// </summary>
        private byte[] ClearBytes(byte[] toClear)
        {
            return new byte[toClear.Length];
        }



        public string Decrypt(string base64data, string passWord)
        {
            // An empty password means no decryption: the input passes through as it is. A null
            // password throws here when Length is read.
            if (passWord.Length == 0)
            {
                return base64data;
            }

            // FromBase64String throws FormatException when the text is not valid Base64.
            byte[] input = System.Convert.FromBase64String(base64data);

            byte[] data = GetBytes(passWord);

            byte[] salt = (new byte[0]);

            using (SymmetricAlgorithm algo = CreateSymetricAlgo())
            {
                // The IV must be zeroed just as in Encrypt, because both the key derivation and
                // the CBC chaining depend on it.
                algo.IV = ClearBytes(algo.IV);
                algo.Key = ComputeHash(data, salt, algo.IV);

                using (MemoryStream MS = new MemoryStream())
                {
                    // Decrypting works by writing the ciphertext into the CryptoStream. Leaving
                    // this using block flushes the last block and strips its padding, so MS is
                    // read only after it.
                    using (CryptoStream CSdecrypt = new CryptoStream(MS, algo.CreateDecryptor(), CryptoStreamMode.Write)
                    )
                    {
                        CSdecrypt.Write(input, 0, input.Length);
                    }
                    byte[] retAs = MS.ToArray();

                    // The plaintext bytes are decoded with CurrentEncoding, so this must be the
                    // same encoding Encrypt used.
                    return GetString(retAs);
                }
            }



        }


        public string Encrypt(string data, string passWord)
        {
            if (passWord.Length == 0)
            {
                return data;
            }

            byte[] dataPwd = GetBytes(passWord);
            byte[] dataValue = GetBytes(data);

            byte[] salt = (new byte[0]);

            using (SymmetricAlgorithm algo = CreateSymetricAlgo())
            {
                algo.IV = ClearBytes(algo.IV);
                // The key comes from the password alone, with an empty salt and the zeroed IV. The
                // same password and settings therefore always give the same key.
                algo.Key = ComputeHash(dataPwd, salt, algo.IV);

                using (MemoryStream MS = new MemoryStream())
                {
                    // Disposing the CryptoStream at the end of this block writes the padded final
                    // block. Reading MS before that point would lose it.
                    using (CryptoStream CSencrypt = new CryptoStream(MS, algo.CreateEncryptor(), CryptoStreamMode.Write)
                    )
                    {
                        CSencrypt.Write(dataValue, 0, dataValue.Length);
                    }
                    byte[] retAs = MS.ToArray();

                    // Base64 lets the binary ciphertext be stored as text, and Decrypt expects
                    // exactly this form.
                    return System.Convert.ToBase64String(retAs);
                }
            }
        }

    }

}
