/*
 * Static helpers used by the configuration and database code: apostrophe escaping for SQL
 * literals, the program-data folder path, the product name, a modal text-input dialog, and AES
 * string encryption. EncryptAES and DecryptAES share one static key that GetKeyBytes builds when
 * the class is first used. Each ciphertext carries its own random IV in front of the encrypted
 * bytes, and the two are Base64-encoded together, so DecryptAES needs nothing but that string and
 * the key.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace Norsalio.Common
{
    public class Utils
    {
        /// <summary>
        /// GetKeyBytes fits the string's bytes to exactly 32, so Aes runs with a 256-bit key.
        /// </summary>
        private static byte[] keyBytes = GetKeyBytes("REPLACE_WITH_ENCRYPTION_KEY", 32); // 32-byte key for AES-256
        /// <summary>
        /// Example: O'Brien becomes O''Brien, which SQLite reads back as O'Brien inside a quoted
        /// literal. A null argument throws NullReferenceException.
        /// </summary>
        public static string SQLCmdEncode(string sql)
        {
            return sql.Replace("'", "''");
        }
    
        /// <summary>
        /// Computes the same folder as Configuration.Reload, with a trailing separator, from the
        /// entry assembly or the caller when there is no entry assembly.
        /// </summary>
        public static string GetProgramDataPath()
        {
            // Get application data path and file.
            var ei = Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly();
            var vi = FileVersionInfo.GetVersionInfo(ei.Location);
            string appDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), $@"{vi.CompanyName}\{vi.ProductName}\");
            return appDataPath;
        }

        /// <summary>
        /// Returns null when there is no entry assembly or it has no AssemblyProduct attribute.
        /// Unlike GetProgramDataPath, it reads the attribute and not the file version info.
        /// </summary>
        public static string GetProductName()
        {
            string productName = null;

            // Initialize: get version product name
            Assembly ea = Assembly.GetEntryAssembly();
            if (ea != null)
            {
                object[] aa = ea.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                if ((aa != null) && (aa.Length > 0))
                {
                    productName = ((AssemblyProductAttribute)aa[0]).Product;
                }
            }
            return productName;
        }

        /// <summary>
        /// Shows a fixed-size modal dialog with the prompt, a text box filled with value, and OK
        /// and Cancel buttons. Value is overwritten with the box's text whichever way the dialog
        /// closes, so callers need to check the returned result.
        /// </summary>
        public static DialogResult InputBox(string title, string promptText, ref string value)
        {
            using Form form = new Form();
            Label label = new Label();
            TextBox textBox = new TextBox();
            Button buttonOk = new Button();
            Button buttonCancel = new Button();

            form.Text = title;
            label.Text = promptText;
            textBox.Text = value;
            buttonOk.Text = "OK";
            buttonCancel.Text = "Cancel";

            buttonOk.DialogResult = DialogResult.OK;
            buttonCancel.DialogResult = DialogResult.Cancel;
            label.SetBounds(9, 20, 372, 13);
            textBox.SetBounds(12, 36, 372, 20);
            buttonOk.SetBounds(228, 72, 75, 23);
            buttonCancel.SetBounds(309, 72, 75, 23);

            label.AutoSize = true;
            textBox.Anchor = textBox.Anchor | AnchorStyles.Right;
            buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            form.ClientSize = new Size(396, 107);
            form.Controls.AddRange(new Control[] { label, textBox, buttonOk, buttonCancel });
            // The width grows to fit a long prompt but never drops below 300 pixels. Example: a
            // label ending at x 420 gives a client area 430 wide.
            form.ClientSize = new Size(Math.Max(300, label.Right + 10), form.ClientSize.Height);
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.MinimizeBox = false;
            form.MaximizeBox = false;
            // Enter triggers OK and Esc triggers Cancel.
            form.AcceptButton = buttonOk;
            form.CancelButton = buttonCancel;

            DialogResult dialogResult = form.ShowDialog();
            value = textBox.Text;
            return dialogResult;
        }

        // Helper function to get or derive a 32-byte key from a string
        private static byte[] GetKeyBytes(string key, int targetLength)
        {
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            if (keyBytes.Length == targetLength)
                return keyBytes;

            if (keyBytes.Length > targetLength)
            {
                byte[] truncated = new byte[targetLength];
                Array.Copy(keyBytes, truncated, targetLength);
                return truncated;
            }

            // Pad with zeros if too short
            byte[] padded = new byte[targetLength];
            Array.Copy(keyBytes, padded, keyBytes.Length);
            return padded;
        }

        // AES-256-CBC encryption
        public static string EncryptAES(string plainText)
        {
            // Generate random IV
            byte[] iv = new byte[16];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(iv);
            }

            using (var aes = Aes.Create())
            {
                aes.Key = keyBytes;
                aes.IV = iv;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;

                using (var encryptor = aes.CreateEncryptor(aes.Key, aes.IV))
                using (var ms = new MemoryStream())
                {
                    ms.Write(iv, 0, iv.Length); // Prepend IV
                    using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                    {
                        byte[] inputBytes = Encoding.UTF8.GetBytes(plainText);
                        cs.Write(inputBytes, 0, inputBytes.Length);
                        // Writes the final PKCS7-padded block into ms before its bytes are read.
                        cs.FlushFinalBlock();
                    }
                    // ToArray still works after disposing the CryptoStream has closed ms.
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        // AES-256-CBC decryption
        public static string DecryptAES(string base64CipherText)
        {
            byte[] fullCipher = Convert.FromBase64String(base64CipherText);

            byte[] iv = new byte[16];
            Array.Copy(fullCipher, 0, iv, 0, iv.Length);

            // The ciphertext is everything after the IV; for the 32-byte example from EncryptAES
            // that is one 16-byte block.
            byte[] cipherBytes = new byte[fullCipher.Length - iv.Length];
            Array.Copy(fullCipher, iv.Length, cipherBytes, 0, cipherBytes.Length);

            using (var aes = Aes.Create())
            {
                aes.Key = keyBytes;
                aes.IV = iv;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;

                using (var decryptor = aes.CreateDecryptor(aes.Key, aes.IV))
                using (var ms = new MemoryStream(cipherBytes))
                using (var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                using (var reader = new StreamReader(cs, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
