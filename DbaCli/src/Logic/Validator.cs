/*
 * Checks the classified arguments in three passes, for syntax errors, repeated options and values
 * outside their allowed sets. It returns the text of the first pass that finds a problem, or an
 * empty string when all pass. Each problem becomes one line of resource text followed by the
 * offending value in quotes.
 */
using System.Collections.Generic;
using System.Text;
using NLog;

namespace DbaCli.Logic
{
    internal class Validator
    {
        public static string Validate(IEnumerable<Parameter> parameters)
        {
            Log.Debug("Performing validating");

            var validationResult = ValidateSyntaxErrors(parameters);

            // Syntax errors must stop the run first, because several Error entries share one Name
            // and would otherwise also be reported as duplicates.
            if (validationResult.Length != 0) return validationResult;

            validationResult = ValidateDuplicatedCommands(parameters);

            if (validationResult.Length != 0) return validationResult;

            validationResult = ValidateOtherFields(parameters);

            return validationResult.Length != 0 ? validationResult : string.Empty;
        }

        private static string ValidateSyntaxErrors(IEnumerable<Parameter> parameters)
        {
            var result = new StringBuilder();

            foreach (var parameter in parameters)
            {
                if (parameter.Name != Parameter.OptionName.Error) continue;
                Log.Info("Validation error happend: syntax error near " + parameter.Value);
                // A too-short first word carries an empty Value, so its line quotes nothing.
                result.AppendLine(string.Format(Properties.Resources.Syntax_Error + "\"{0}\"", parameter.Value));
            }

            return result.ToString();
        }

        public static string ValidateDuplicatedCommands(IEnumerable<Parameter> parameters)
        {
            var result = new StringBuilder();

            foreach (var parameter in parameters)
            {
                // Every occurrence of a repeated name is reported, so an option given twice yields
                // two lines. Comparison is by Name only, so FTPNAME=a and FTPNAME=b count as
                // duplicates.
                if (!Utils.IsParameterDuplicated(parameters, parameter)) continue;

                Log.Info("Validation error happend: duplicated option near " + parameter.Value);
                result.AppendLine(string.Format(Properties.Resources.Duplicated_Error + "\"{0}\"", parameter.Value));
            }

            return result.ToString();
        }

        public static string ValidateOtherFields(IEnumerable<Parameter> parameters)
        {
            var result = new StringBuilder();

            foreach (var parameter in parameters)
            {
                // Only these three options have a restricted value set; other names pass unchecked
                // here.
                switch (parameter.Name)
                {
                    case Parameter.OptionName.SFTP:
                        if (!Utils.IsSftpOptionCorrect(parameter))
                            result.AppendLine(string.Format(Properties.Resources.Syntax_Error + "\"{0}\"", parameter.Value));
                        break;

                    case Parameter.OptionName.CollectType:
                        if (!Utils.IsDatatypeCorrect(parameter))
                            result.AppendLine(string.Format(Properties.Resources.Syntax_Error + "\"{0}\"", parameter.Value));
                        break;

                    case Parameter.OptionName.ReconnectOnStartup:
                        if (!Utils.IsReconnectOnStartupCorrect(parameter))
                            result.AppendLine(string.Format(Properties.Resources.Syntax_Error + "\"{0}\"", parameter.Value));
                        break;
                }
            }

            return result.ToString();
        }

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
    }
}
