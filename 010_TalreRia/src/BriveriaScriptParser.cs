/*
 * Reads and writes the variable header of a PowerShell baseline script. ParseVariables turns $name
 * = value lines above a marker into a dictionary, and GetEnrollBaseLineInfo maps that dictionary
 * onto a BaselineInfo. CreateNewBaseLineScirpt does the reverse: it emits the header lines in a
 * fixed order and then appends every line of a base script file. String values pass through
 * EscapeScriptValue on writing and UnquoteScriptValue on reading, so a value survives the round
 * trip. Writing also copies key and setting files into tool folders, runs external tools and
 * copies files into the share folder, and HidePasswords masks password values for logging.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace TalreRia
{
    public class BriveriaScriptParser
    {
        /// <summary>
        /// Variable names used by both the reader and the writer; renaming one changes what
        /// GetEnrollBaseLineInfo looks up and what CreateNewBaseLineScirpt emits, so scripts
        /// written before the change would no longer parse back the same.
        /// </summary>
        private string _variable_funtcionPassword = "BIOS_ADMIN_PASSWORD";
        private string _variable_funtcionEnrool = "BIOS_ENROLL_KEY";
        private string _variable_funtcionSetting = "BIOS_SETTING";
        private string _variable_passwordOption = "passwordOption";
        private string _variable_biosAdminPasswordSetDoneKey = "biosAdminPasswordSetDoneKey";
        private string _variable_biosOldPassword = "biosOldPassword";
        private string _variable_biosNewPassword = "biosNewPassword";
        private string _variable_enrolled = "enrolled";
        private string _variable_pwdBase64 = "pwdBase64";
        private string _variable_enrollOption = "enrollOption";
        private string _variable_biosCurrentPassword = "biosCurrentPassword";
        private string _variable_publicKeyString = "publicKeyString";
        private string _variable_ui_signKeyPath = "ui_signKeyPath";
        private string _variable_baselineDoneKey = "baselineDoneKey";
        private string _variable_ui_biosSettingFile = "ui_biosSettingFile";
        private string _variable_ui_biosSettingSourceFile = "ui_biosSettingSourceFile";
        private string _variable_ui_biosSettingModel = "ui_biosSettingModel";
        private string _variable_configString = "configString";
        private string _variable_sharedFilePath = "sharedFilePath";
        private string _variable_pubKey = "pubKey";

        // Script variables that hold the BIOS passwords; their values are not written to the log.
        public static readonly string[] PasswordVariables = { "biosOldPassword", "biosNewPassword", "biosCurrentPassword", "pwdBase64" };
        /// <summary>
        /// Built from PasswordVariables, which must stay declared above this field because static
        /// initializers run in text order; below it, PasswordVariables would still be null here and
        /// string.Join would throw. Group 1 captures the indentation, $name, the equals sign and
        /// its spaces, and the rest of the line from the opening quote is replaced. Only values
        /// that start with a double quote match.
        /// </summary>
        private static readonly Regex _passwordLine = new Regex(@"^(\s*\$(" + string.Join("|", PasswordVariables) + @")\s*=\s*)""[^\r\n]*", RegexOptions.Multiline);

        /// <summary>
        /// The script's text with *** in place of the values of its password variables, for the log.
        /// </summary>
        public static string HidePasswords(string script)
        {
            // For example, an indented $biosNewPassword = "abc" becomes $biosNewPassword = "***"
            // with its indentation kept; lines for other variables and unquoted values pass
            // through unchanged.
            return _passwordLine.Replace(script, "$1\"***\"");
        }


        /// <summary>
        /// Exact literals for booleans; reading compares against $True with case-sensitive string
        /// equality, so $true or TRUE in a script counts as false.
        /// </summary>
        private string _trueValue = "$True";
        private string _falseValue = "$False";
        /// <summary>
        /// The setting file is copied into ActFolder under this name and the signing tool is given
        /// the same name, so both steps refer to one file.
        /// </summary>
        private string _defaultSettingFileName = "bios_setting.json";
        /// <summary>
        /// Computed for each instance when the parser is constructed, so GlobalVariable.AppFolder
        /// must be set before the parser is created; while AppFolder is still empty this is the
        /// bare file name, resolved against the working directory.
        /// </summary>
        private string _scriptBaseFilePath = Path.Combine(GlobalVariable.AppFolder, "BIOS_Authentication_Base.ps1");
        public BriveriaScriptParser()
        {
        }

        /// <summary>
        /// Characters that get a backtick before them when written: the backtick itself, $, the
        /// straight double quote and three typographic double quotes. EscapeScriptValue and
        /// UnescapeScriptValue share this set, which keeps them inverse.
        /// </summary>
        private static bool IsScriptQuoteSpecialChar(char c)
        {
            return c == '`' || c == '$' || c == '"' || c == '\u201C' || c == '\u201D' || c == '\u201E';
        }

        // Escapes a value for use inside a double-quoted PowerShell string.
        private static string EscapeScriptValue(string value)
        {
            // Null and empty both become "", so a missing property is written as an empty quoted
            // string and reads back as "", not null.
            if (string.IsNullOrEmpty(value))
            {
                return "";
            }

            StringBuilder sb = new StringBuilder(value.Length);
            // Example: a$b"c is written as a`$b`"c, so inside double quotes the $ cannot start a
            // variable and the quote cannot close the string.
            foreach (char c in value)
            {
                if (IsScriptQuoteSpecialChar(c))
                {
                    sb.Append('`');
                }
                sb.Append(c);
            }
            return sb.ToString();
        }

        private static string UnescapeScriptValue(string value)
        {
            // Null, empty and backtick-free input is returned as it is, which skips the copy for
            // most values.
            if (string.IsNullOrEmpty(value) || value.IndexOf('`') < 0)
            {
                return value;
            }

            StringBuilder sb = new StringBuilder(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                // Only a backtick followed by one of the escaped characters is dropped; that
                // character is copied and skipped, so a doubled backtick yields one backtick
                // instead of escaping what follows. A backtick before any other character, or at
                // the end, is kept.
                if (c == '`' && i + 1 < value.Length && IsScriptQuoteSpecialChar(value[i + 1]))
                {
                    sb.Append(value[i + 1]);
                    i++;
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        private static bool EndsWithClosingQuote(string value)
        {
            if (string.IsNullOrEmpty(value) || !value.EndsWith("\""))
            {
                return false;
            }

            // Counts the backticks directly before the final quote. An odd count means the last
            // one escapes it, as in ab`" (one backtick, not closing); an even count, as in ab``"
            // (two), is an escaped backtick followed by a real closing quote.
            int backticks = 0;
            for (int i = value.Length - 2; i >= 0 && value[i] == '`'; i--)
            {
                backticks++;
            }
            return backticks % 2 == 0;
        }

        private static string UnquoteScriptValue(string value)
        {
            // Strips at most one leading quote and one unescaped trailing quote, then unescapes;
            // unquoted values such as $True or 0 come back unchanged. The value must not be null.
            if (value.StartsWith("\""))
            {
                value = value.Substring(1);
            }
            if (EndsWithClosingQuote(value))
            {
                value = value.Substring(0, value.Length - 1);
            }
            return UnescapeScriptValue(value);
        }




        /// <summary>
        /// Collects assignments into a dictionary keyed by variable name with case-sensitive keys;
        /// a later assignment to the same name replaces an earlier one. Lines that are neither
        /// assignments nor part of an open quoted value are ignored.
        /// </summary>
        public Dictionary<string, string> ParseVariables(string[] lines)
        {
            Dictionary<string, string> variables = new Dictionary<string, string>();
            string currentKey = null;
            string currentValue = "";
            bool isMultiLine = false;

            foreach (string rawLine in lines)
            {
                // Parsing stops at the first line whose trimmed text starts with #fuction, in any
                // letter case, so only the variable header above it is read.
                if (rawLine.Trim().StartsWith("#fuction", StringComparison.OrdinalIgnoreCase))
                {
                    break;
                }

                var match = System.Text.RegularExpressions.Regex.Match(rawLine, @"^\s*\$(\w+)\s*=\s*(.*)");
                if (match.Success)
                {
                    // A new assignment while a quoted value is still open closes that value as its
                    // trimmed raw text, with quotes and backticks kept. As a result, a
                    // continuation line shaped like $x = ... starts a new variable instead of
                    // joining the open string.
                    if (currentKey != null && isMultiLine)
                    {
                        variables[currentKey] = currentValue.Trim();
                        isMultiLine = false;
                    }

                    currentKey = match.Groups[1].Value;
                    currentValue = match.Groups[2].Value.Trim();

                    // A value that opens a quote but does not close it on the same line starts a
                    // multi-line value; any other value, quoted or not, is final at once.
                    if (currentValue.StartsWith("\"") && !EndsWithClosingQuote(currentValue))
                    {
                        isMultiLine = true;
                    }
                    else
                    {
                        currentValue = UnquoteScriptValue(currentValue);
                        variables[currentKey] = currentValue;
                        currentKey = null;
                    }
                }
                else if (isMultiLine)
                {
                    // Continuation lines are appended untrimmed after a newline, so their
                    // indentation is kept. Example: the lines $a = "x and y" build "x, newline,
                    // y", which ends with an unescaped quote and unquotes to x, newline, y.
                    currentValue += "\n" + rawLine;
                    if (EndsWithClosingQuote(rawLine.Trim()))
                    {
                        currentValue = UnquoteScriptValue(currentValue.Trim());
                        variables[currentKey] = currentValue.Trim();
                        currentKey = null;
                        isMultiLine = false;
                    }
                }
            }

            // A quoted value still open at the end of input or at the marker is stored as its
            // trimmed raw text, opening quote included.
            if (currentKey != null && isMultiLine)
            {
                variables[currentKey] = currentValue.Trim();
            }

            return variables;
        }

        /// <summary>
        /// Maps the parsed header onto a new BaselineInfo as the inverse of the header that
        /// CreateNewBaseLineScirpt writes. An absent variable leaves the matching property as the
        /// new BaselineInfo has it.
        /// </summary>
        public Model.BaselineInfo GetEnrollBaseLineInfo(string[] scriptLines)
        {
            Model.BaselineInfo baselineInfo = new Model.BaselineInfo();

            Dictionary<string, string> variables = ParseVariables(scriptLines);

            // The option is read only when BIOS_ADMIN_PASSWORD is exactly $True. Then 0, 1 and 2
            // map to New, Change and Clear, and any other text maps to Skip; with the flag true
            // but passwordOption absent, the type is not set here.
            if (variables.TryGetValue(_variable_funtcionPassword, out string funtcionPassword) && funtcionPassword == _trueValue)
            {
                if (variables.TryGetValue(_variable_passwordOption, out string passwordOption))
                {
                    baselineInfo.SelectedPasswordType = passwordOption == "0" ? Enums.PasswordType.New : passwordOption == "1" ? Enums.PasswordType.Change : passwordOption == "2" ? Enums.PasswordType.Clear : Enums.PasswordType.Skip;
                }
            }
            else
            {
                baselineInfo.SelectedPasswordType = Enums.PasswordType.Skip;
            }

            // Password strings are taken as already unquoted text, so an empty quoted value yields
            // "", not null.
            if (variables.TryGetValue(_variable_biosOldPassword, out string biosOldPassword))
            {
                baselineInfo.CurrentPassword = biosOldPassword;
            }

            if (variables.TryGetValue(_variable_biosNewPassword, out string biosNewPassword))
            {
                baselineInfo.NewPassword = biosNewPassword;
            }

            if (variables.TryGetValue(_variable_biosAdminPasswordSetDoneKey, out string biosAdminPasswordSetDoneKey))
            {
                baselineInfo.PasswordDoneKey = biosAdminPasswordSetDoneKey;
            }

            if (variables.TryGetValue(_variable_pwdBase64, out string pwdBase64))
            {
                baselineInfo.PasswordBase64 = pwdBase64;
            }

            if (variables.TryGetValue(_variable_enrolled, out string enrolled))
            {
                // Only the exact text $True sets Enrolled to true; $False or any other text sets
                // it to false.
                baselineInfo.Enrolled = enrolled == _trueValue;
            }

            // Uses the same scheme as the password block: the option is read only when
            // BIOS_ENROLL_KEY is exactly $True, with 0 as Enroll, 1 as Revocate and anything else
            // as Skip.
            if (variables.TryGetValue(_variable_funtcionEnrool, out string funtcionEnrool) && funtcionEnrool == _trueValue)
            {
                if (variables.TryGetValue(_variable_enrollOption, out string enrollOption))
                {
                    baselineInfo.SelectedSignKeyType = enrollOption == "0" ? Enums.SigningKeyType.Enroll : enrollOption == "1" ? Enums.SigningKeyType.Revocate : Enums.SigningKeyType.Skip;
                }
            }
            else
            {
                baselineInfo.SelectedSignKeyType = Enums.SigningKeyType.Skip;
            }

            if (variables.TryGetValue(_variable_biosCurrentPassword, out string biosCurrentPassword))
            {
                baselineInfo.SignPassword = biosCurrentPassword;
            }

            if (variables.TryGetValue(_variable_ui_signKeyPath, out string ui_signKeyPath))
            {
                baselineInfo.SignKeyFile = ui_signKeyPath;
            }

            if (variables.TryGetValue(_variable_publicKeyString, out string publicKeyString))
            {
                baselineInfo.SignPublicKey = publicKeyString;
            }

            // IsSetBIOSSetting is only ever set to true here; a $False flag leaves it at its
            // default.
            if (variables.TryGetValue(_variable_funtcionSetting, out string funtcionSetting) && funtcionSetting == _trueValue)
            {
                baselineInfo.IsSetBIOSSetting = true;
               
            }


            // The setting type is derived, not read. A non-empty ui_signKeyPath gives SetKey;
            // otherwise a non-empty biosCurrentPassword gives SetPassword; otherwise the type is
            // None. Example: an empty ui_signKeyPath and biosCurrentPassword "x" give SetPassword.
            if (variables.TryGetValue(_variable_ui_signKeyPath, out string signKeyPath) && !string.IsNullOrEmpty(signKeyPath))
            {
                baselineInfo.SelectBiosSettingType = Enums.BiosSettingType.SetKey;
            }
            else if (!string.IsNullOrEmpty(baselineInfo.SignPassword))
            {
                baselineInfo.SelectBiosSettingType = Enums.BiosSettingType.SetPassword;
            }
            else
            {
                baselineInfo.SelectBiosSettingType = Enums.BiosSettingType.None;
            }
            
            if (variables.TryGetValue(_variable_ui_biosSettingModel, out string ui_biosSettingModel))
            {
                baselineInfo.BiosSettingModel = ui_biosSettingModel;
            }

            if (variables.TryGetValue(_variable_ui_biosSettingFile, out string ui_biosSettingFile))
            {
                baselineInfo.SettingFile = ui_biosSettingFile;
            }

            if (variables.TryGetValue(_variable_ui_biosSettingSourceFile, out string ui_biosSettingSourceFile))
            {
                baselineInfo.SettingFileSource = ui_biosSettingSourceFile;
            }

            if (variables.TryGetValue(_variable_baselineDoneKey, out string baselineDoneKey))
            {
                baselineInfo.BaselineDoneKey = baselineDoneKey;
            }

            if (variables.TryGetValue(_variable_sharedFilePath, out string sharedFilePath))
            {
                baselineInfo.ShareFolderPath = sharedFilePath;
            }


            return baselineInfo;
        }

        // Create a baseline script shared to endpoint.
        public List<string> CreateNewBaseLineScirpt(Model.BaselineInfo setBaselineInfo)
        {
            // Header lines come in a fixed order: the three feature flags, the four ui_ paths, the
            // six password lines, enrollOption, biosCurrentPassword, publicKeyString,
            // baselineDoneKey and sharedFilePath, followed by every line of the base script file.
            List <string> newBaselineLines = new List<string>();

            // A null input gives an empty list, without even the base script lines.
            if (setBaselineInfo == null)
            {
                return newBaselineLines;
            }

            // Flags are written unquoted as $True or $False, which matches the exact comparison
            // GetEnrollBaseLineInfo makes when reading them back.
            if (setBaselineInfo.SelectedPasswordType != Enums.PasswordType.Skip)
            {
                newBaselineLines.Add($"${_variable_funtcionPassword} = {_trueValue}");
            }
            else
            {
                newBaselineLines.Add($"${_variable_funtcionPassword} = {_falseValue}");
            }

            if (setBaselineInfo.SelectedSignKeyType != Enums.SigningKeyType.Skip)
            {
                newBaselineLines.Add($"${_variable_funtcionEnrool} = {_trueValue}");
            }
            else
            {
                newBaselineLines.Add($"${_variable_funtcionEnrool} = {_falseValue}");
            }

            if (setBaselineInfo.IsSetBIOSSetting)
            {
                newBaselineLines.Add($"${_variable_funtcionSetting} = {_trueValue}");
            }
            else
            {
                newBaselineLines.Add($"${_variable_funtcionSetting} = {_falseValue}");
            }

            // String values are always written in double quotes after escaping, so null properties
            // come out as "".
            newBaselineLines.Add($"${_variable_ui_signKeyPath} = \"{EscapeScriptValue(setBaselineInfo.SignKeyFile)}\"");
            newBaselineLines.Add($"${_variable_ui_biosSettingFile} = \"{EscapeScriptValue(setBaselineInfo.SettingFile)}\"");
            newBaselineLines.Add($"${_variable_ui_biosSettingSourceFile} = \"{EscapeScriptValue(setBaselineInfo.SettingFileSource)}\"");
            newBaselineLines.Add($"${_variable_ui_biosSettingModel} = \"{EscapeScriptValue(setBaselineInfo.BiosSettingModel)}\"");

            // create bios password
            string passwordOptionLine = $"${_variable_passwordOption} = 0";
            // Each password line starts from the values already in setBaselineInfo, and only the
            // branches below replace them. passwordOption defaults to 0 and is written even when
            // the password step is skipped.
            string biosAdminPasswordSetDoneKeyLine = $"${_variable_biosAdminPasswordSetDoneKey} = \"{EscapeScriptValue(setBaselineInfo.PasswordDoneKey)}\"";
            string biosOldPasswordLine = $"${_variable_biosOldPassword} = \"{EscapeScriptValue(setBaselineInfo.CurrentPassword)}\"";
            string biosNewPasswordLine = $"${_variable_biosNewPassword} = \"{EscapeScriptValue(setBaselineInfo.NewPassword)}\"";
            // enrolled is $True only when Enrolled is set and a PasswordDoneKey already exists;
            // the first-time branch below can also set it to $True when a sign key file exists.
            string enrolledLine = $"${_variable_enrolled} = {(setBaselineInfo.Enrolled && !string.IsNullOrEmpty(setBaselineInfo.PasswordDoneKey) ? _trueValue : _falseValue)}";
            string pwdBase64Line = $"${_variable_pwdBase64} = \"{EscapeScriptValue(setBaselineInfo.PasswordBase64)}\"";

            // Password handed to the base64 script: NewPassword for New and Change, and "" for
            // Clear.
            string password = "";

            if (setBaselineInfo.SelectedPasswordType != Enums.PasswordType.Skip)
            {
                // Any other non-Skip type falls to default, which keeps passwordOption 0 and an
                // empty password.
                switch (setBaselineInfo.SelectedPasswordType)
                {
                    case Enums.PasswordType.New:
                        passwordOptionLine = $"${_variable_passwordOption} = 0";
                        password = setBaselineInfo.NewPassword;
                        
                        break;
                    case Enums.PasswordType.Change:
                        passwordOptionLine = $"${_variable_passwordOption} = 1";
                        password = setBaselineInfo.NewPassword;
                        break;
                    case Enums.PasswordType.Clear:
                        passwordOptionLine = $"${_variable_passwordOption} = 2";
                        password = "";
                        break;
                    default:
                        break;
                }

                // File work happens only when no done key exists yet. In that case a new
                // 35-character random key is generated, and if a sign key file exists, enrolled is
                // forced to $True and pwdBase64 is computed. With a key already present, the
                // values passed in are written as they are.
                if (string.IsNullOrEmpty(setBaselineInfo.PasswordDoneKey))
                {
                    biosAdminPasswordSetDoneKeyLine = $"${_variable_biosAdminPasswordSetDoneKey} = \"{Utility.GenerateRandomString(35)}\"";

                    // base64
                    if (!string.IsNullOrEmpty(setBaselineInfo.SignKeyFile) && File.Exists(setBaselineInfo.SignKeyFile))
                    {
                        enrolledLine = $"${_variable_enrolled} = {_trueValue}";



                        try
                        {
                            string keyfile = "prikey.pem";
                            string computerBase64File = "calculate_base64.ps1";

                            // The key is copied under a fixed name into BaselineToolFolder,
                            // overwriting any earlier copy, so that RunPasswordBase64Script, given
                            // that folder and file name, finds it.
                            string targetFile = Path.Combine(GlobalVariable.BaselineToolFolder, keyfile);

                            File.Copy(setBaselineInfo.SignKeyFile, targetFile, true);

                            string base64Result = "";
                            // pwdBase64 is replaced only on success; on failure or an exception
                            // the line keeps the PasswordBase64 passed in, while enrolled stays
                            // $True.
                            if (Utility.RunPasswordBase64Script(GlobalVariable.BaselineToolFolder, computerBase64File, keyfile, password, out base64Result))
                            {
                                pwdBase64Line = $"${_variable_pwdBase64} = \"{EscapeScriptValue(base64Result)}\"";
                            }
                        }
                        catch (Exception ex)
                        {
                            LogTool.Log(ex.Message);
                        }
                    }


                    if (setBaselineInfo.SelectedPasswordType != Enums.PasswordType.Skip)
                    {
                        // ccgrpc.zip is unpacked into ShareFolderPath, again only when no password
                        // done key existed. This call sits outside the try, so anything it throws
                        // is not caught here.
                        Utility.ExtractFileToDirectory(Path.Combine(GlobalVariable.AppFolder, "ccgrpc.zip"), setBaselineInfo.ShareFolderPath);
                    }
                }



            }


            // The six password lines are added in this order whichever branch ran above.
            newBaselineLines.Add(passwordOptionLine);
            newBaselineLines.Add(biosAdminPasswordSetDoneKeyLine);
            newBaselineLines.Add(biosOldPasswordLine);
            newBaselineLines.Add(biosNewPasswordLine);
            newBaselineLines.Add(enrolledLine);
            newBaselineLines.Add(pwdBase64Line);


            // enrollOption defaults to 0. Enroll and any other non-Skip type keep 0 and ask for a
            // public key, while Revocate writes 1 and needs none.
            string enrollOptionLine = $"${_variable_enrollOption} = 0";
            bool needGenPublicKey = false;
            if (setBaselineInfo.SelectedSignKeyType != Enums.SigningKeyType.Skip)
            {
                switch (setBaselineInfo.SelectedSignKeyType)
                {
                    case Enums.SigningKeyType.Enroll:
                        enrollOptionLine = $"${_variable_enrollOption} = 0";
                        needGenPublicKey = true;
                        break;
                    case Enums.SigningKeyType.Revocate:
                        enrollOptionLine = $"${_variable_enrollOption} = 1";
                        break;
                    default:
                        enrollOptionLine = $"${_variable_enrollOption} = 0";
                        needGenPublicKey = true;
                        break;

                }
            }

            newBaselineLines.Add(enrollOptionLine);

            string biosCurrentPasswordLine = $"${_variable_biosCurrentPassword} = \"{EscapeScriptValue(setBaselineInfo.SignPassword)}\"";
            newBaselineLines.Add(biosCurrentPasswordLine);

            string publicKeyStringLine = $"${_variable_publicKeyString} = \"{EscapeScriptValue(setBaselineInfo.SignPublicKey)}\"";
            // A public key is derived only when one is needed, none was supplied and the sign key
            // file exists; otherwise the line keeps SignPublicKey.
            if(needGenPublicKey && string.IsNullOrEmpty(setBaselineInfo.SignPublicKey))
            {
                LogTool.Log("SetPublicKey");
                LogTool.Log("skFilePath = " + setBaselineInfo.SignKeyFile);
                if (!string.IsNullOrEmpty(setBaselineInfo.SignKeyFile) && File.Exists(setBaselineInfo.SignKeyFile))
                {
                    try
                    {
                        string keyfile = "privatekeyEnroll.pem";
                        string outputfile = "output.txt";
                        string openssl = "openssl.exe";

                        string publicKey = "";

                        string targetFile = Path.Combine(GlobalVariable.BaselineToolFolder, keyfile);

                        File.Copy(setBaselineInfo.SignKeyFile, targetFile, true);




                        LogTool.Log("move sign key file end = " + targetFile);

                        // The tool writes the key to output.txt in BaselineToolFolder. If the tool
                        // fails, publicKey stays "" and the line is still rewritten with an empty
                        // value, while an exception leaves the earlier line.
                        if (Utility.RunOpensslPublicKey(GlobalVariable.BaselineToolFolder, openssl, keyfile, setBaselineInfo.SignKeyFilePassword, outputfile))
                        {
                            publicKey = File.ReadAllText(Path.Combine(GlobalVariable.BaselineToolFolder, outputfile));
                        }

                        publicKeyStringLine = $"${_variable_publicKeyString} = \"{EscapeScriptValue(publicKey)}\"";
                    }
                    catch (Exception ex)
                    {
                        LogTool.Log(ex.Message);
                    }

                }
            }

            newBaselineLines.Add(publicKeyStringLine);


            // A missing BaselineDoneKey marks a first-time baseline, as with the password done
            // key: a new 35-character random key is written and the setting files are prepared.
            // With a key present, only the key is written.
            if (string.IsNullOrEmpty(setBaselineInfo.BaselineDoneKey))
            {
                LogTool.Log("BaselineDoneKey is null");
                newBaselineLines.Add($"${_variable_baselineDoneKey} = \"{Utility.GenerateRandomString(35)}\"");

                try
                {
                    LogTool.Log("setBaselineInfo.SettingFile: " + setBaselineInfo.SettingFile);
                    LogTool.Log("setBaselineInfo.ShareFolderPath: " + setBaselineInfo.ShareFolderPath);
                    // Bios setting

                    if (setBaselineInfo.IsSetBIOSSetting && File.Exists(setBaselineInfo.SettingFile))
                    {

                        LogTool.Log("setting file Path = " + setBaselineInfo.SettingFile);

                        // The setting file is copied into ActFolder as bios_setting.json,
                        // replacing any earlier copy, and the signing tool is pointed at that
                        // name.
                        string targetFile = Path.Combine(GlobalVariable.ActFolder, _defaultSettingFileName);

                        File.Copy(setBaselineInfo.SettingFile, targetFile, true);

                        LogTool.Log("move setting file end = " + targetFile);

                        // Only SetKey signs the file; SetPassword and None leave the copy as it
                        // was. A failed signing is only logged, and the method carries on.
                        switch (setBaselineInfo.SelectBiosSettingType)
                        {
                            case Enums.BiosSettingType.SetKey:
                                LogTool.Log("Sign setting file");
                                LogTool.Log("sign key Path = " + setBaselineInfo.SignKeyFile);

                                if (!Utility.RunActSignSettingFileProcess(GlobalVariable.ActFolder, setBaselineInfo.SignKeyFile, setBaselineInfo.SignKeyFilePassword, _defaultSettingFileName))
                                {
                                    LogTool.Log("act Sign setting file fail");
                                }

                                break;
                            default:
                                break;
                        }


                    }
                    // The whole ActFolder is copied to the share folder whenever a path is given,
                    // even when no setting file was copied this time.
                    if (!string.IsNullOrEmpty(setBaselineInfo.ShareFolderPath))
                    {


                        Utility.CopyFolder(GlobalVariable.ActFolder, setBaselineInfo.ShareFolderPath, true);
                    }



                }

                catch (Exception ex)
                {
                    // Any failure in this block is only logged; the baselineDoneKey line was added
                    // before the try, so the header still has it.
                    LogTool.Log(ex.Message);
                }
            }
            else
            {
                newBaselineLines.Add($"${_variable_baselineDoneKey} = \"{EscapeScriptValue(setBaselineInfo.BaselineDoneKey)}\"");
            }

            newBaselineLines.Add($"${_variable_sharedFilePath} = \"{EscapeScriptValue(setBaselineInfo.ShareFolderPath)}\"");


            try
            {
                // The base script body follows the header; if the file cannot be read, only the
                // header lines are returned.
                string[] fileLines = File.ReadAllLines(_scriptBaseFilePath);
                newBaselineLines.AddRange(fileLines);
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message);
            }


            return newBaselineLines;

        }
    }
}
