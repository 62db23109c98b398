/*
 * Turns raw command-line arguments into an Options object. Each argument is classified into a
 * Parameter by its position: 0 is the start or stop switch, 1 the IP, 2 the login, 3 the password,
 * and every later one a KEY=value option. The list is then validated as a whole, and on any
 * problem an Options with Error set and the message text is returned instead of settings. Last,
 * empty FTP credentials are filled with defaults.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NLog;

namespace DbaCli.Logic
{
    internal class Parser
    {
        public static Options GetOptions(string[] args)
        {
            var argsForLog = new StringBuilder();

            for (var i = 0; i < args.Length; i++)
                argsForLog.Append(IsSecretArgument(args[i], i) ? "*** " : args[i] + " ");

            Log.Debug("Parsing CLI arguments into options. Arguments: " + argsForLog);

            // The Select overload with an index passes each argument's position to
            // DefineParameter, and that position decides how the argument is classified.
            var resultParameters = args.Select(DefineParameter).ToList();

            var resultOptions = ConvertParameterListToOption(resultParameters);

            // Runs on error results too; there the defaults just fill an Options whose Error is
            // already set.
            ReplaceUserAndPasswordByDefault(resultOptions);

            return resultOptions;
        }

        /// <summary>
        /// Position 3 is always the login password. FTPPWD matches in any case because the argument
        /// is upper-cased first.
        /// </summary>
        private static bool IsSecretArgument(string argument, int position)
        {
            return position == 3 || argument.ToUpper().StartsWith(Utils.FtpPwd + "=");
        }

        /// <summary>
        /// Used when FTPNAME is missing or empty; which name applies depends on the chosen FTP
        /// type.
        /// </summary>
        private const string DefaultSftpUserName = "NT_S_TM_DBA";
        private const string DefaultFtpUserName = "NT_TM_DBA";
        private const string DefaultFtpPassword = "<default-ftp-password>";

        /// <summary>
        /// If username or password were not defined, default user will be used
        /// </summary>
        private static void ReplaceUserAndPasswordByDefault(Options options)
        {
            // Empty counts as missing, so "FTPNAME=" yields the default name. FtpType is already
            // final here because conversion has run.
            if (options.FtpLogin == null || (options.FtpLogin != null && options.FtpLogin.Length == 0))
                options.FtpLogin = options.FtpType == Options.Secure.FTP ? DefaultFtpUserName : DefaultSftpUserName;

            if (options.FtpPassword == null || (options.FtpPassword != null && options.FtpPassword.Length == 0))
                options.FtpPassword = DefaultFtpPassword;
        }

        /// <summary>
        /// Any validation text stops the run before conversion, so conversion can rely on every
        /// option value being in its allowed set and on no name being repeated.
        /// </summary>
        private static Options ConvertParameterListToOption(IEnumerable<Parameter> parameters)
        {
            var validationError = Validator.Validate(parameters);

            if (validationError.Length != 0)
                return new Options
                {
                    Error = true,
                    ErrorText = validationError
                };

            return ConvertCheckedParametersToOptions(parameters);
        }

        private static Options ConvertCheckedParametersToOptions(IEnumerable<Parameter> parameters)
        {
            Log.Debug("Converting parameters to options.");

            // Starts from the constructor defaults; Action is not set there, so it stays Start
            // unless a Stop switch is seen.
            var result = new Options();

            foreach (var parameter in parameters)
            {
                switch (parameter.Name)
                {
                    case Parameter.OptionName.Ip:
                        Log.Debug("IP is set as " + parameter.Value);
                        result.CallServerIp = parameter.Value;
                        break;
                    case Parameter.OptionName.Login:
                        Log.Debug("Login is set as " + parameter.Value);
                        result.Login = parameter.Value;
                        break;
                    case Parameter.OptionName.Password:
                        Log.Debug("Password is set");
                        result.Password = parameter.Value;
                        break;
                    case Parameter.OptionName.FtpLogin:
                        Log.Debug("FTP login is set as " + parameter.Value);
                        result.FtpLogin = parameter.Value;
                        break;
                    case Parameter.OptionName.FtpPassword:
                        Log.Debug("FTP password is set");
                        result.FtpPassword = parameter.Value;
                        break;
                    case Parameter.OptionName.SFTP:
                        Log.Debug("FTP/SFTP type is set as " + parameter.Value);
                        // Validation has limited the value to SIMPLE or SECURE, so the else branch
                        // means SIMPLE.
                        if (parameter.Value.ToUpper().Equals(Utils.Secure))
                        {
                            result.FtpType = Options.Secure.SFTP;
                        }
                        else
                        {
                            result.FtpType = Options.Secure.FTP;
                        }
                        break;
                    case Parameter.OptionName.CollectType:
                        Log.Debug("Data type for collecting is set as " + parameter.Value);
                        // Validation has limited the value to TRF, CDR or ALL, so the else branch
                        // means ALL.
                        if (parameter.Value.ToUpper().Equals(Utils.Trf))
                        {
                            result.Type = Options.InfoType.Traffic;
                        }
                        else if (parameter.Value.ToUpper().Equals(Utils.Cdr))
                        {
                            result.Type = Options.InfoType.CDR;
                        }
                        else
                        {
                            result.Type = Options.InfoType.All;
                        }
                        break;
                    case Parameter.OptionName.ReconnectOnStartup:
                        Log.Debug("Reconnect on startup is set as " + parameter.Value);
                        // Only YES gives true; validation leaves NO as the one other possibility.
                        result.ReconnectOnStartup = parameter.Value.ToUpper().Equals(Utils.Yes);
                        break;
                    case Parameter.OptionName.Start:
                        Log.Debug("Start option is set as " + parameter.Value);
                        result.Action = Options.Command.Start;
                        break;
                    case Parameter.OptionName.Stop:
                        Log.Debug("Stop option is set as " + parameter.Value);
                        result.Action = Options.Command.Stop;
                        break;
                    // Reached only for the Error name, which validation already rejects. It drops
                    // everything gathered so far and returns a generic error.
                    default:
                        Log.Error("Unknown error happend during performing command; Value: " + parameter.Value);
                        return new Options { Error = true, ErrorText = Properties.Resources.Unknown_Error };
                }
            }

            var errors = new StringBuilder();

            // Login and password are required only for Start, the IP always. With no arguments the
            // list is empty, validation passes, Action stays Start, and all three messages are
            // returned.
            if (result.Login == null && result.Action == Options.Command.Start)
                errors.AppendLine(Properties.Resources.Error_Login_is_not_defined);

            if (result.Password == null && result.Action == Options.Command.Start)
                errors.AppendLine(Properties.Resources.Error_Password_is_not_defined);

            if (result.CallServerIp == null)
                errors.AppendLine(Properties.Resources.Error_IP_is_not_defined);

            // All missing-field messages are joined into one ErrorText, one per line.
            if (errors.ToString().Length != 0)
                return new Options { Error = true, ErrorText = errors.ToString() };

            return result;
        }
        private static Parameter DefineParameter(string value, int position)
        {
            Log.Debug("Defining type of parameter");

            switch (position)
            {
                case 0:
                    Log.Debug(value + " is defined as first word");
                    return DefineFirstWord(value);
                case 1:
                    Log.Debug(value + " is defined as ip");
                    return DefineIp(value);
                case 2:
                    Log.Debug(value + " is defined as login");
                    return DefineLogin(value);
                case 3:
                    Log.Debug("Fourth parameter is defined as password");
                    return DefinePassword(value);
                default:
                    // Masks FTPPWD arguments the same way as the opening log line.
                    Log.Debug((IsSecretArgument(value, position) ? Utils.FtpPwd : value) + " is defined as other parameter");
                    return DefineOtherParameter(value);
            }

        }

        /// <summary>
        /// Only the first two characters matter: a hyphen or en dash followed by c starts and
        /// followed by r stops, in either case, so "-connect" is also Start. A word shorter than
        /// two characters is an error with an empty Value.
        /// </summary>
        private static Parameter DefineFirstWord(string word)
        {
            if (word.Length < 2) return new Parameter { Error = true, Name = Parameter.OptionName.Error };

            if ((word[0].Equals('-') || word[0].Equals('–')) &&
                (word[1].Equals('c') || word[1].Equals('C'))) return new Parameter { Name = Parameter.OptionName.Start };

            if ((word[0].Equals('-') || word[0].Equals('–')) &&
                (word[1].Equals('r') || word[1].Equals('R'))) return new Parameter { Name = Parameter.OptionName.Stop };

            return new Parameter { Error = true, Value =  word, Name = Parameter.OptionName.Error };
        }

        private static Parameter DefineIp(string word)
        {
            // Text that is not an IP becomes an Error entry that carries the word, so the syntax
            // message quotes it.
            if (!Utils.IsIpAddress(word)) return new Parameter
            {
                Error = true,
                Name = Parameter.OptionName.Error,
                Value = word
            };

            return new Parameter { Name = Parameter.OptionName.Ip, Value = word };
        }

        /// <summary>
        /// Rejecting '=' keeps a KEY=value option placed too early from being taken as the login;
        /// the password check below does the same.
        /// </summary>
        private static Parameter DefineLogin(string word)
        {
            if (word.Contains('=')) return new Parameter
            {
                Error = true,
                Name = Parameter.OptionName.Error,
                Value = word
            };

            return new Parameter { Name = Parameter.OptionName.Login, Value = word };
        }

        private static Parameter DefinePassword(string word)
        {
            if (word.Contains('=')) return new Parameter
            {
                Error = true,
                Name = Parameter.OptionName.Error,
                Value = word
            };


            return new Parameter { Name = Parameter.OptionName.Password, Value = word };
        }

        /// <summary>
        /// Splits KEY=value at '=' and needs exactly two pieces: "A=B=C" fails, while "FTPNAME="
        /// gives FtpLogin with an empty value. Keys compare in any case, and an unknown key becomes
        /// an Error entry whose Value is the text after '='.
        /// </summary>
        private static Parameter DefineOtherParameter(string word)
        {
            if (!word.Contains('='))
            {
                Log.Debug(word + " does not contain '='. Returning validation error");
                return new Parameter { Error = true, Name = Parameter.OptionName.Error, Value = word };
            }

            var result = word.Split('=');

            if (result.Length != 2)
            {
                Log.Debug(word + " contains several '='. Returning validation error");

                return new Parameter { Error = true, Name = Parameter.OptionName.Error, Value = word };
            }

            if (result[0].ToUpper().Equals(Utils.FtpName))
            {
                Log.Debug(word + " is defined as FTP login");
                return new Parameter { Name = Parameter.OptionName.FtpLogin, Value = result[1] };
            }

            if (result[0].ToUpper().Equals(Utils.FtpPwd))
            {
                // Logs the key, not the value, so the FTP password stays out of the log.
                Log.Debug(result[0] + " is defined as FTP password");
                return new Parameter { Name = Parameter.OptionName.FtpPassword, Value = result[1] };
            }
            if (result[0].ToUpper().Equals(Utils.FtpType))
            {
                Log.Debug(word + " is defined as FTP connection type");
                return new Parameter { Name = Parameter.OptionName.SFTP, Value = result[1] };
            }

            if (result[0].ToUpper().Equals(Utils.Type))
            {
                Log.Debug(word + " is defined as data type for collecting");
                return new Parameter { Name = Parameter.OptionName.CollectType, Value = result[1] };
            }

            if (result[0].ToUpper().Equals(Utils.Reconnect))
            {
                Log.Debug(word + " is defined as option for reconnecting on startup");
                return new Parameter { Name = Parameter.OptionName.ReconnectOnStartup, Value = result[1] };
            }

            Log.Info(word + " is not defined as allowed parameter. Returning validation error");
            return new Parameter { Error = true, Name = Parameter.OptionName.Error, Value = result[1] };
        }

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
    }
}
