/*
 * Holds the command-line options Main fills via the parser: which App.config connection string to
 * use, and whether to run in the console instead of as a service.
 */
using System;
using Fensanix.Foundation.CommandLine;

namespace Fensanix.Sbo.Garratec.PriteDor.PalletRobot
{
    public class CommandLineSettings
    {
        [Argument(ArgumentTypes.Optional, HelpText = "A string that identifies the name of the connecting string in App.config to use.", ShortName = "cs", DefaultValue = "SboConnectionString")]
        public string ConnectionStringName;

        [Argument(ArgumentTypes.Optional, HelpText = "A bool that identifies if this is a console.", ShortName = "c", LongName = "console", DefaultValue = false)]
        public bool Console;
    }
}
