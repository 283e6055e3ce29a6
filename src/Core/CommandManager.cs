/*
 * Defines named commands that run a delegate on the shared CyrozoContext, and one registry mapping
 * each command name to its command.
 */
using System.Collections;
using System.Collections.Generic;

namespace BRADANIX.Core
{
    public class Command
    {
        internal string Name;
        internal string GroupName;
        internal string Description;

        /// <summary>
        /// Commands receive the shared CyrozoContext and return nothing.
        /// </summary>
        internal delegate void CommandImplements(CyrozoContext context);
        internal CommandImplements Execute;

        internal Command(string Name, string GroupName, string Description, CommandImplements Execute)
        {
            this.Name = Name;
            this.GroupName = GroupName;
            this.Description = Description;
            this.Execute = Execute;
        }

    }

    public class CommandManager
    {
        public IDictionary<string, Command> CommandMap = new Dictionary<string, Command>();

        private static CommandManager instance;
        /// <summary>
        /// The registry is created on first access and reused afterwards.
        /// </summary>
        internal static CommandManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CommandManager();
                }
                return instance;
            }
        }

        public void Add(Command command)
        {
            // Dictionary.Add throws ArgumentException for a name already registered and
            // ArgumentNullException for a null name.
            CommandMap.Add(command.Name, command);
        }

    }
}
