// Stand-in for the maker's Daldevel.Protocols library, which can't be had here: a Telnet terminal session.
// It shows the text that the host sends and sends what the user types; it refuses every Telnet option the host asks for
// (the host's option negotiation is answered with DONT/WONT and left out of the text).
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;

namespace Daldevel.Protocols
{
    public class TelnetTerminal : NetworkTerminal
    {
        #region Constants
        private const byte IAC = 255;
        private const byte DONT = 254;
        private const byte DO = 253;
        private const byte WONT = 252;
        private const byte WILL = 251;
        private const byte SB = 250;
        private const byte SE = 240;
        #endregion

        #region Properties
        protected override int DefaultPort => 23;
        #endregion

        #region Methods
        protected override void Receive(NetworkStream stream)
        {
            var buffer = new byte[4096];
            int read;

            while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                var text = new List<byte>(read);
                var replies = new List<byte>();

                for (int i = 0; i < read; i++)
                {
                    if (buffer[i] != IAC || i + 1 >= read)
                    {
                        text.Add(buffer[i]);
                        continue;
                    }

                    byte command = buffer[++i];

                    if ((command == DO || command == DONT || command == WILL || command == WONT) && i + 1 < read)
                    {
                        byte option = buffer[++i];

                        if (command == DO)
                        {
                            replies.AddRange(new[] { IAC, WONT, option });
                        }
                        else if (command == WILL)
                        {
                            replies.AddRange(new[] { IAC, DONT, option });
                        }
                    }
                    else if (command == SB)
                    {
                        while (i + 1 < read && !(buffer[i] == IAC && buffer[i + 1] == SE))
                        {
                            i++;
                        }

                        i++;
                    }
                    else if (command == IAC)
                    {
                        text.Add(IAC);
                    }
                }

                if (replies.Count > 0)
                {
                    stream.Write(replies.ToArray(), 0, replies.Count);
                }

                if (text.Count > 0)
                {
                    this.TerminalControl.Write(Encoding.UTF8.GetString(text.ToArray()));
                }
            }
        }

        protected override void Send(NetworkStream stream, string text)
        {
            byte[] data = Encoding.UTF8.GetBytes((text ?? string.Empty).Replace("\r", "\r\n").Replace("\r\n\n", "\r\n"));
            stream.Write(data, 0, data.Length);
        }
        #endregion
    }
}
