using System;
using System.Collections.ObjectModel;

namespace Fensanix.Foundation.Messages
{
    /// <summary>
    /// A named message with its parameters, exchanged between a host and its workflows.
    /// </summary>
    [Serializable]
    public class Message
    {
        private readonly Collection<Parameter> m_parameters = new Collection<Parameter>();

        public Message()
        {
        }

        public Message(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public Collection<Parameter> Parameters
        {
            get { return m_parameters; }
        }
    }
}
