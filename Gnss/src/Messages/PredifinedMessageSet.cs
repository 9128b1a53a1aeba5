/*
 * An editable set of output messages whose Name serves as the path prefix in every command it
 * builds. Edits are kept as flags on each message (Added, Edited, Removed), and GetApplyPacket
 * turns those flags into remove, create and set commands. The other members build commands to turn
 * the set on, initialise it, or schedule it on a port. Every element of Messages and of a
 * replacement collection must be an EditableOutMsg, or the casts throw.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Gnss.Greis;
using Utilities;

namespace Gnss.Messages
{
    public class PredifinedMessageSet : EditableMsgSet
    {
        public PredifinedMessageSet(string greisCommand)
        {
            Name = greisCommand;
        }

        public void ReplaceMessages(SmartCollection<OutMsg> messages)
        {
            // Existing messages stay in the list and are only flagged for removal, so
            // GetApplyPacket emits a remove for each of them.
            Messages.Cast<EditableOutMsg>()
                    .ToList()
                    .ForEach(m => m.Removed = true);
            
            messages.Cast<EditableOutMsg>()
                    .ToList()
                    .ForEach(m =>
                    {
                        // New messages are flagged both added and edited, so the packet creates
                        // each one and then sets its parameters.
                        m.Added = true;
                        m.Edited = true;
                    });
            Messages.AddRange(messages);
        }
        
        public IGreisCommand GetCommand
        {
            get
            {
                // An on command, so its reply is read as a list ending at the "msg on_{Name}_end"
                // marker.
                return new GreisCommand(GreisCommandType.on, $"msg on_{Name}", Name);
            }
        }

        public IGreisCommand InitCommand
        {
            get
            {
                // A trailing slash is appended to the name.
                return new GreisCommand(GreisCommandType.init, $"msg init_{Name}", Name + '/');
            }
        }

        /// <summary>
        /// Orders the whole set on port every period seconds.
        /// </summary>
        public IEnumerable<IGreisCommand> BuildEm(string port, string period)
        {
            // Example: Name "m1", port "p" and period "1" give "\n%em_m1%em,p,m1:1\r\n".
            return new[] { new GreisCommand(GreisCommandType.em, $"em_{Name}", port, $"{Name}:{period}") };
        }

        public int MessForEditing
        {
            get
            {
                // A message counts once, however many flags it carries.
                return Messages.Cast<EditableOutMsg>()
                               .Count(m => m.Added || m.Edited || m.Removed);
            }
        }

        public IGreisCommand[] GetApplyPacket()
        {
            var result = new List<IGreisCommand>();
            // Commands follow message order, giving remove, then create, then set for each
            // message. A message with no flags adds nothing, and one both removed and added yields
            // a remove followed by a create.
            foreach (EditableOutMsg msg in Messages)
            {
                if (msg.Removed)
                {
                    result.Add(new GreisCommand(
                        GreisCommandType.remove_msg,
                        $"remove_{Name}_{msg.MsgID}",
                        $"{Name}/{msg.Type}/{msg.MsgID}"));
                }

                if (msg.Added)
                {
                    result.Add(new GreisCommand(
                        GreisCommandType.create_msg,
                        $"create_{Name}_{msg.MsgID}",
                        $"{Name}/{msg.Type}/{msg.MsgID}"));
                }

                if (msg.Edited)
                {
                    result.Add(new GreisCommand(
                        GreisCommandType.set,
                        $"edit_{Name}_{msg.MsgID}",
                        $"{Name}/{msg.Type}/{msg.MsgID}",
                        string.Format(CultureInfo.InvariantCulture, "{{{0},{1},{2},0x{3}}}", msg.Rate, msg.Phase, msg.Count, msg.Flag)));
                }
            }

            return result.ToArray();
        }
    }
}
