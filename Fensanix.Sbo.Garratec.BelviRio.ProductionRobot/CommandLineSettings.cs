/*
 * Holds the two optional switches that Main fills from the command line before choosing between
 * service and console mode.
 */
using System;
using Fensanix.Foundation.CommandLine;

namespace Fensanix.Sbo.Garratec.BelviRio.ProductionRobot
{
    public class CommandLineSettings
    {
        /// <summary>
        /// Its value is used as a key into the App.config connection strings.
        /// </summary>
        [Argument(ArgumentTypes.Optional, ShortName = "cs", HelpText = "A string that identifies the name of the connecting string in App.config to use.", DefaultValue = "SboConnectionString")]
        public string ConnectionStringName;

        [Argument(ArgumentTypes.Optional, ShortName = "c", LongName = "console", HelpText = "A bool that identifies if this is a console.", DefaultValue = false)]
        public bool Console;
    }
}
