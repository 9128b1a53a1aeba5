/*
 * Collects the receiver's answer to one command by accepting line replies whose comment matches
 * its own. A single-line reply is ready after its first matching line. A list reply keeps
 * collecting until a line tagged with the comment plus "_end" arrives, matching the terminator
 * that GreisCommand appends.
 */
using System;
using System.Text.RegularExpressions;

namespace Gnss.Greis
{
    public class GreisReply : IGreisReply
    {
        /// <summary>
        /// Status codes in the header: RE followed by three hex digits means success, and ER
        /// followed by three hex digits means an error.
        /// </summary>
        private static readonly Regex _reMask = new Regex("(RE)[0-9a-fA-F]{3}");
        private static readonly Regex _erMask = new Regex("(ER)[0-9a-fA-F]{3}");

        public string Comment { get; private set; }
        public string Raw { get; private set; }
        public virtual bool IsList { get; private set; }

        public GreisReply(string comment, bool isList = false)
        {
            Comment = comment;
            IsList = isList;
        }

        public bool TryAddValue(IGreisLineReply reply)
        {
            // Checked before the comment comparison, so the end marker is consumed and never added
            // to Reply.
            if (IsList && reply.Comment == (Comment+"_end"))
            {
                IsReady = true;
                return true;
            }

            if (!CompareComments(reply.Comment, Comment))
                return false;

            Raw += reply.RawLine;
            Raw += Environment.NewLine;
            // Reply starts as null, and the first append yields just the text. Each value is
            // trimmed and followed by a newline.
            Reply += reply.Value.Trim();
            Reply += Environment.NewLine;
            // Overwritten by every accepted line, so in a list the last line's header decides
            // IsError and Ok.
            IsError = _erMask.IsMatch(reply.Header);
            Ok = _reMask.IsMatch(reply.Header);
            IsReady = !IsList;
            return true;
        }

        public string Reply { get; private set; }

        public bool IsError { get; private set; }

        public bool Ok { get; private set; }

        public bool IsReady { get; private set; }

        public bool Timeout { get; set; }

        public void SetContent(string content)
        {
            // Replaces any collected text; Raw and the status flags are left unchanged.
            Reply = content;
        }

        private bool CompareComments(string comment1, string comment2)
        {
            // An untagged line is accepted by a reply that expects "RE".
            if (string.IsNullOrEmpty(comment1) && comment2 == "RE") return true;
            return comment1 == comment2;
        }
    }
}
