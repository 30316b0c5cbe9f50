/*
 * Groups three independent helpers. PDFPrinterService prints PDF content by writing it to a
 * temporary .pdf file and launching a process, reporting failures through an out error string
 * rather than exceptions. That process is either an external program found next to the running
 * assembly or the Windows shell print verb. StringProtector turns strings into Base64 ciphertext
 * and back, either with a Rijndael key derived from a constant password or with Windows DPAPI tied
 * to the current user. StringTemplate replaces {expression} placeholders in a template with
 * registered variables, their sub-properties, or the results of registered functions called as
 * {!name,arg,...}.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Common.Utils
{
    /// <summary>
    /// Once validation passes, each print method sets error to an empty string. If starting or
    /// waiting on the print process throws, error gets the exception message instead. Validation
    /// failures return early with a message and start no process.
    /// </summary>
    public class PDFPrinterService : IPrinterService
    {
        /// <summary>
        /// Relative path of an external PDF program, combined with the directory of the executing
        /// assembly. When null, the methods use the shell's print verb, which hands the file to its
        /// registered handler.
        /// </summary>
        readonly string PDFPrinterExecutable ;
        public PDFPrinterService( string externalPDFExecutable=null)
        {
            this.PDFPrinterExecutable = externalPDFExecutable;
        }
        /// <summary>
        /// file must not be null, because its Length is read first; an empty array only sets error
        /// and returns.
        /// </summary>
        public void Print(out string error,byte[] file,string filename)
        {
            
            if (file.Length == 0)
            {
                error = "PDF file is required.";
                return;
            }

            // GetTempFileName creates an empty file with a unique name. Renaming it with ".pdf"
            // appended (tmpA1.tmp becomes tmpA1.tmp.pdf) keeps that name and adds the extension
            // the shell uses to pick the PDF handler. File.Create then overwrites the renamed
            // file.
            var path = System.IO.Path.GetTempFileName();
            error = string.Empty;
            System.IO.File.Move(path, path + ".pdf");
            path = path + ".pdf";
            using (var fileStream = System.IO.File.Create(path, file.Length, System.IO.FileOptions.None))
            {
                
                fileStream.Write(file, 0, file.Length);
                // Flush(true) pushes the bytes to disk before another process opens the file.
                fileStream.Flush(true);
            };

            System.Diagnostics.Process myProcess = new System.Diagnostics.Process();
            if (this.PDFPrinterExecutable != null)
            {
                myProcess.StartInfo = new System.Diagnostics.ProcessStartInfo
                {
                    UseShellExecute = true,
                    FileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), this.PDFPrinterExecutable)
                };
                // The path is wrapped in quotes so a temp directory containing spaces still
                // arrives as one argument.
                myProcess.StartInfo.Arguments = "-print-to-default \"" + path + "\"";

            }
            else
            {
                myProcess.StartInfo = new System.Diagnostics.ProcessStartInfo
                {
                    CreateNoWindow = true,
                    Verb = "print",
                    UseShellExecute = true,
                    FileName = path,
                };
            }
            
            

            try
            {
                myProcess.Start();
                // Waiting for exit keeps the temp file in place until the print process ends; the
                // finally block deletes it even when Start throws.
                myProcess.WaitForExit();
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            finally
            {
                System.IO.File.Delete(path);
            }

            
        }
        /// <summary>
        /// Prints an existing file in place and never deletes it. The check is a case-sensitive
        /// suffix test with no dot: "a.pdf" and "notapdf" pass, "a.PDF" is rejected, and a null
        /// filePath throws at Length.
        /// </summary>
        public void PrintFromFile(out string error, string filePath)
        {
            if (filePath.Length == 0 || !filePath.EndsWith("pdf"))
            {
                error = "PDF file is required.";
                return;
            }

            error = string.Empty;

            System.Diagnostics.Process myProcess = new System.Diagnostics.Process();
            if (this.PDFPrinterExecutable != null)
            {
                myProcess.StartInfo = new System.Diagnostics.ProcessStartInfo
                {
                    UseShellExecute = true,
                    FileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), this.PDFPrinterExecutable)
                };
                myProcess.StartInfo.Arguments = "-print-to-default \"" + filePath + "\"";

            }
            else
            {
                myProcess.StartInfo = new System.Diagnostics.ProcessStartInfo
                {
                    CreateNoWindow = true,
                    Verb = "print",
                    UseShellExecute = true,
                    FileName = filePath,
                };
            }



            try
            {
                myProcess.Start();
                myProcess.WaitForExit();
            }
            catch (Exception ex)
            {
                error = ex.Message;
                
            }


        }
        /// <summary>
        /// printerName may hold several candidate names separated by ';', tried in order; null or
        /// empty selects the default printer. commandLineArguments is appended only for the
        /// external executable, after the file path.
        /// </summary>
        public void PrintWithDesignatedPrinter(out string error,byte[] file,string printerName,string commandLineArguments = "")
        {
            var defaultPrinter = false;
            var printerFlag = false;
            var printerFound = "";
            var printers = printerName?.Split(';');

            // Win32_Printer lists the installed printers through WMI; the query itself only runs
            // when a printer name was given.
            System.Management.ManagementObjectSearcher searcher =
                new System.Management.ManagementObjectSearcher("SELECT * from Win32_Printer");
            Dictionary<string, string> printerDict = new Dictionary<string, string>();
            if (file.Length == 0)
            {
                error = "PDF file is required.";
                return;
            }
            if (string.IsNullOrEmpty(printerName))
                defaultPrinter = true;
            else
            {
                foreach (System.Management.ManagementObject printer in searcher.Get())
                {
                    var printerStr = printer.GetPropertyValue("Name").ToString();
                    var printerStatus = printer.GetPropertyValue("Status").ToString();
                    // Maps each printer name to its WMI Status text; only the exact value
                    // "Offline" excludes a printer below.
                    printerDict.Add(printerStr, printerStatus);
                    
                }
                // First pass is an exact name match, taking the first candidate in list order that
                // is installed and not Offline. The loop breaks at the first hit, so printerFound
                // is not changed after that.
                printers = printers.Select(s => s.Trim()).ToArray();
                foreach (var printerStr in printers)
                {
                    var printerResult =
                        printerDict.Keys.FirstOrDefault(k => k == printerStr && (printerDict[k] != "Offline"));
                    printerFound = string.IsNullOrEmpty(printerResult) ? printerFound : printerResult;
                    printerFlag = !string.IsNullOrEmpty(printerFound) ? true : false;
                    if (printerFlag)
                        break;
                }
                // Second pass, only if nothing matched exactly, is a prefix match. With
                // printerName "HP ; Office" the candidates become "HP" and "Office". The first
                // installed, non-offline printer whose name starts with "HP" then wins over any
                // "Office" printer.
                if(!printerFlag)
                    foreach (var printerStr in printers)
                    {
                        var printerResult =
                            printerDict.Keys.FirstOrDefault(k => k.StartsWith(printerStr) && (printerDict[k] != "Offline"));
                        printerFound = string.IsNullOrEmpty(printerResult) ? printerFound : printerResult;
                        printerFlag = !string.IsNullOrEmpty(printerFound) ? true : false;
                        if (printerFlag)
                            break;
                    }

            }

            // A given name that matched nothing ends here, before any temp file is created.
            if(!printerFlag && !defaultPrinter)
            {
                error = $"No printer found with {printerName}";
                return;
            }
            // Quoted so a name with spaces stays one argument. For the default printer
            // printerFound is empty, and this value is not used.
            printerName = string.Format("\"{0}\"", printerFound);

            var path = System.IO.Path.GetTempFileName();
            error = string.Empty;
            System.IO.File.Move(path, path + ".pdf");
            path = path + ".pdf";
            using (var fileStream = System.IO.File.Create(path, file.Length, System.IO.FileOptions.None))
            {

                fileStream.Write(file, 0, file.Length);
                fileStream.Flush(true);
            };

            System.Diagnostics.Process myProcess = new System.Diagnostics.Process();
            if (this.PDFPrinterExecutable != null)
            {
                myProcess.StartInfo = new System.Diagnostics.ProcessStartInfo
                {
                    UseShellExecute = true,
                    FileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), this.PDFPrinterExecutable)
                };
                // Example: found printer Office Laser, temp file t.pdf and extra arguments X give
                // -print-to "Office Laser" "t.pdf" X.
                if (!defaultPrinter)
                    myProcess.StartInfo.Arguments = "-print-to " + printerName + " \"" + path + "\" " + commandLineArguments;
                else
                    myProcess.StartInfo.Arguments = "-print-to-default \"" + path + "\" " + commandLineArguments;


            }
            else
            {
                // Without the external exe the shell prints the file: "printto" on the found
                // printer, "print" on the default one.
                myProcess.StartInfo = new System.Diagnostics.ProcessStartInfo
                {
                    CreateNoWindow = true,
                    Verb = defaultPrinter ? "print" : "printto",
                    Arguments = defaultPrinter ? string.Empty : printerName,
                    UseShellExecute = true,
                    FileName = path,
                };
            }



            try
            {
                if (myProcess.StartInfo != null)
                {
                    myProcess.Start();
                    myProcess.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            finally
            {
                System.IO.File.Delete(path);
            }


        }
    }


    /// <summary>
    /// Holds two independent schemes whose outputs cannot be read by each other. Encrypt and
    /// Decrypt derive their key only from the constant SaltText, so their output can be decrypted
    /// wherever this class runs. EncryptLocal and DecryptLocal use DPAPI with CurrentUser scope, so
    /// only the same Windows user can decrypt.
    /// </summary>
    public static class StringProtector
    {
        private const string SaltText = "<salt-text-placeholder>";

        private class Crypt
        {
            public Crypt() { }
            /// <summary>
            /// The text is encoded as UTF-16 (Encoding.Unicode). Rfc2898DeriveBytes (PBKDF2) then
            /// yields bytes from the password and the fixed salt: the first 32 become a 256-bit key
            /// and the next 16 the IV. Decrypt repeats the same derivation, so the pair
            /// round-trips, and equal inputs always give equal Base64 output.
            /// </summary>
            public string Encrypt(string clearText, string password)
            {
                byte[] clearBytes = System.Text.Encoding.Unicode.GetBytes(clearText);
                System.Security.Cryptography.Rfc2898DeriveBytes pdb = new System.Security.Cryptography.Rfc2898DeriveBytes(password, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
                byte[] encryptedData = Encrypt(clearBytes, pdb.GetBytes(32), pdb.GetBytes(16));
                return Convert.ToBase64String(encryptedData);
            }

            /// <summary>
            /// Rijndael.Create uses its defaults of 128-bit blocks, CBC mode and PKCS7 padding.
            /// PKCS7 always adds padding, so 10 input bytes give 16 output bytes and 16 give 32.
            /// </summary>
            public byte[] Encrypt(byte[] clearData, byte[] key, byte[] iv)
            {
                byte[] encryptedData;
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                {
                    using (System.Security.Cryptography.Rijndael alg = System.Security.Cryptography.Rijndael.Create())
                    {
                        alg.Key = key;
                        alg.IV = iv;
                        using (System.Security.Cryptography.CryptoStream cs = new System.Security.Cryptography.CryptoStream(ms, alg.CreateEncryptor(), System.Security.Cryptography.CryptoStreamMode.Write))
                        {
                            cs.Write(clearData, 0, clearData.Length);
                        }
                        // Read only after the CryptoStream is disposed, because disposing writes
                        // the final padded block; MemoryStream.ToArray still works after the
                        // stream is closed.
                        encryptedData = ms.ToArray();
                    }
                }
                return encryptedData;
            }

            /// <summary>
            /// Invalid Base64 throws FormatException from Convert.FromBase64String. The decrypted
            /// bytes are decoded as UTF-16 to mirror Encrypt.
            /// </summary>
            public string Decrypt(string cipherText, string password)
            {
                byte[] cipherBytes = Convert.FromBase64String(cipherText);
                System.Security.Cryptography.Rfc2898DeriveBytes pdb = new System.Security.Cryptography.Rfc2898DeriveBytes(password, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
                byte[] decryptedData = Decrypt(cipherBytes, pdb.GetBytes(32), pdb.GetBytes(16));
                return System.Text.Encoding.Unicode.GetString(decryptedData);
            }

            /// <summary>
            /// Mirrors the byte-level Encrypt by pushing cipherData through a decryptor in write
            /// mode. Disposing the CryptoStream before ToArray removes the padding from the result.
            /// </summary>
            public byte[] Decrypt(byte[] cipherData, byte[] key, byte[] iv)
            {
                byte[] decryptedData;
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                {
                    using (System.Security.Cryptography.Rijndael alg = System.Security.Cryptography.Rijndael.Create())
                    {
                        alg.Key = key;
                        alg.IV = iv;
                        using (System.Security.Cryptography.CryptoStream cs = new System.Security.Cryptography.CryptoStream(ms, alg.CreateDecryptor(), System.Security.Cryptography.CryptoStreamMode.Write))
                        {
                            cs.Write(cipherData, 0, cipherData.Length);
                        }
                        decryptedData = ms.ToArray();
                    }
                }
                return decryptedData;
            }
        }

        /// <summary>
        /// One shared instance; Crypt has no fields, so calls do not affect each other.
        /// </summary>
        private static readonly Crypt Crypter = new Crypt();

        /// <summary>
        /// Null input throws. An empty string is still encrypted: zero bytes pad to one 16-byte
        /// block, which becomes 24 Base64 characters.
        /// </summary>
        public static string Encrypt(string plainText)
        {
            if (plainText == null) throw new ArgumentNullException(nameof(plainText));
            return Crypter.Encrypt(plainText, SaltText);
        }

        public static string Decrypt(string encryptedText)
        {
            if (encryptedText == null) throw new ArgumentNullException(nameof(encryptedText));
            return Crypter.Decrypt(encryptedText, SaltText);
        }
        /// <summary>
        /// Passed as the optional entropy to both Protect and Unprotect; data protected with one
        /// entropy value only unprotects with the same value.
        /// </summary>
        private static readonly byte[] Entropy = { 0, 0, 0, 0, 0 };
        /// <summary>
        /// Empty input maps straight to empty output without calling DPAPI, and DecryptLocal maps
        /// empty back to empty, so the pair round-trips it. Text is encoded as UTF-8 here, unlike
        /// the UTF-16 used by Encrypt.
        /// </summary>
        public static string EncryptLocal(string plainText)
        {
            if (plainText == null) throw new ArgumentNullException(nameof(plainText));
            if (plainText == string.Empty) return string.Empty;
            var plainBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            var encryptedBytes = System.Security.Cryptography.ProtectedData.Protect(plainBytes,
                Entropy, System.Security.Cryptography.DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(encryptedBytes);
        }

        /// <summary>
        /// Unprotect uses the current user's DPAPI keys, so data protected under another user
        /// account cannot be unprotected here.
        /// </summary>
        public static string DecryptLocal(string encryptedText)
        {
            if (encryptedText == null) throw new ArgumentNullException(nameof(encryptedText));
            if (encryptedText == string.Empty) return string.Empty;
            var encryptedBytes = Convert.FromBase64String(encryptedText);
            var plainBytes = System.Security.Cryptography.ProtectedData.Unprotect(encryptedBytes,
                Entropy, System.Security.Cryptography.DataProtectionScope.CurrentUser);
            return System.Text.Encoding.UTF8.GetString(plainBytes);
        }
    }

    /// <summary>
    /// Holds named variables and functions and substitutes them into every template passed to
    /// Render, so one instance can render many templates. Names are case-sensitive dictionary keys.
    /// </summary>
    public class StringTemplate
    {
        private readonly Dictionary<string, object> _variables = new Dictionary<string, object>();
        private readonly Dictionary<string, Func<string[], object>> _funcs = new Dictionary<string,Func<string[],object>>();

        /// <summary>
        ///     Add Variable to StringTemplate
        /// </summary>
        /// <remarks>
        ///     StringTemplate value = new StringTemplate(Template);
        ///     value.AddVariable("Count", 1024);
        ///     value.Render();
        /// </remarks>
        /// <param name="name">Variable Name</param>
        /// <param name="variable">Value for the Variable</param>
        public void AddVariable(string name, object variable)
        {
            // Dictionary.Add throws ArgumentException for a name already present; ReplaceVariable
            // removes the old entry first to avoid that.
            _variables.Add(name, variable);
        }

        /// <summary>
        ///     Replace Variable in StringTemplate
        /// </summary>
        /// <remarks>
        ///     StringTemplate value = new StringTemplate(Template);
        ///     value.AddVariable("Count", 1024);
        ///     value.ReplaceVariable("Count", "New Count");
        ///     value.Render();
        /// </remarks>
        /// <param name="name">Variable Name</param>
        /// <param name="variable">Value for the Variable</param>
        public void ReplaceVariable(string name, object variable)
        {
            if (_variables.ContainsKey(name))
                _variables.Remove(name);
            AddVariable(name, variable);
        }

        /// <summary>
        ///     Use a function to generate the variable
        /// </summary>
        /// <param name="name">Function Name</param>
        /// <param name="func">Function to get the value of the variable</param>
        public void AddFunc(string name, Func<string[], object> func)
        {
            // Like AddVariable, a duplicate name throws here; use ReplaceFunc to overwrite.
            _funcs.Add(name, func);
        }

        /// <summary>
        ///     Use a function to generate the variable
        /// </summary>
        /// <param name="name">Function Name</param>
        /// <param name="func">Function to get the value of the variable</param>
        public void ReplaceFunc(string name, Func<string[], object> func)
        {
            if (_funcs.ContainsKey(name))
                _funcs.Remove(name);
            AddFunc(name, func);
        }
        /// <summary>
        /// 	Renders the Template.
        /// </summary>
        /// <param name="template">The template.</param>
        /// <param name="escapeXmlSpecialChars">Whether escape xml special characters in strings</param>
        /// <returns>
        ///     A Rendered String.
        /// </returns>
        public string Render(string template, bool escapeXmlSpecialChars = false)
        {
            // The pattern takes everything between a '{' and the next '}', at least one character,
            // so "{}" and an unclosed "{" stay as written. Example: with Count set to 1024,
            // "Total: {Count}" renders "Total: 1024", while an unknown {Missing} renders as empty
            // text.
            var regex = new System.Text.RegularExpressions.Regex(@"\{([^}]+)\}");
            return regex.Replace(template, m =>
            {
                var computedValue = GetExpressionStringValue(m.Groups[1].Value);
                if (escapeXmlSpecialChars)
                {
                    // Straight and right curly double quotes become the modifier letter double
                    // apostrophe before escaping, so they appear as that character rather than as
                    // &quot;. SecurityElement.Escape still turns <, >, & and ' into entities.
                    computedValue = computedValue.Replace("\"", "ˮ");
	                computedValue = computedValue.Replace( "”", "ˮ" );
                    computedValue = System.Security.SecurityElement.Escape(computedValue);
                }
                return computedValue;
            });
        }

        /// <summary>
        /// The name ends at whichever comes first, the first '.' or the first '[', considering only
        /// positions after 0. "Order.Lines[0]" gives "Order" (dot at 5, bracket at 11),
        /// "Items[2].Name" gives "Items" (bracket at 5, dot at 8), and "Count" gives the whole
        /// string. ".x" and "[0]" return null because a separator at position 0 leaves index at 0.
        /// </summary>
        internal string GetVariableName(string expression)
        {
            if (string.IsNullOrWhiteSpace(expression)) return null;
            var dotIndex = expression.IndexOf('.');
            var bracketIndex = expression.IndexOf('[');
            var index = 0;
            if (dotIndex > 0)
            {
                index = dotIndex;
            }

            if (bracketIndex > 0)
            {
                if (bracketIndex<index || index==0)
                {
                    index = bracketIndex;
                }
            }

            if (dotIndex < 0 && bracketIndex < 0)
                index = expression.Length;
            if (index < 1) return null;
            return expression.Substring(0, index);
        }

        /// <summary>
        /// An unknown name gives null, which renders as empty text, and a bare name returns the
        /// value's ToString(). A longer expression passes the remainder, with leading and trailing
        /// dots trimmed, to OldReflectionHelper.GetSubPropertyValue: "Order.Customer.Name" passes
        /// "Customer.Name" and "Items[2]" passes "[2]".
        /// </summary>
        public object GetExpressionValue(string expression)
        {
            var variableName = GetVariableName(expression);
            if (variableName == null || !_variables.ContainsKey(variableName))
                return null;
            var val = _variables[variableName];
            if (variableName == expression && val != null)
                return val.ToString();
            return OldReflectionHelper.GetSubPropertyValue(val, expression.Substring(variableName.Length).Trim(new [] {'.'}));
        }

        /// <summary>
        /// A leading '!' marks a function call; anything else is a variable expression. The result
        /// is formatted with the current culture, and a null value becomes an empty string.
        /// </summary>
        internal string GetExpressionStringValue(string expression)
        {
	        
            object value = null;
	        if (expression.StartsWith( "!" ))
	        {
		        value = GetFuncValue(expression);
	        }

	        else
	        {

			value = GetExpressionValue( expression );
			}
	        
            return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}", value);
        }
        /// <summary>
        /// Every leading '!' is removed and the rest is split on every comma, quoted or not. The
        /// first piece is the function name, matched exactly without trimming. Each argument only
        /// loses surrounding single quotes, so "!Join,'a', 'b'" calls Join with "a" and " 'b": the
        /// space stops the leading quote from being trimmed. An unknown function returns an error
        /// message as the value instead of throwing.
        /// </summary>
        private object GetFuncValue(string expression)
        {
            var funcExpression = expression.TrimStart(new [] {'!'});
            string[] funcArguments = funcExpression.Split(new char[] { ',' });
            if (funcArguments.Length == 0)
                return ZALRIRO.Common.Utils.Extensions.StringExtensions.FormatEx("Error parsing expression '{0}'", new object[] { expression });
            var funcName = funcArguments[0];
            if (!_funcs.ContainsKey(funcName))
                return ZALRIRO.Common.Utils.Extensions.StringExtensions.FormatEx("Func '{0}' not found", new object[] { funcName });

            var args = funcArguments.ToList();
            args.RemoveAt(0);

            return _funcs[funcName].Invoke(args.Select(o => o.Trim(new[] { '\'' })).ToArray());
        }

    }
}
