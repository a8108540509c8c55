/*
 * Joins the lines produced by a list of elements for one measurement into a single
 * newline-separated message. The measurement name is escaped once in the constructor and handed to
 * every element, so each element writes its own lines with the same prefix.
 */
using System.Collections.Generic;
using System.Text;

namespace Briretec.Mos.Stores.Runtime.Influx.Driver.LP
{
    public class MonLineProtocolMessage
    {
        private readonly string _escapedMeasurement;

        private readonly IList<MonLineProtocolMessageElement> _elements;

        /// <summary>
        /// Convenience form that wraps a single element in a new list.
        /// </summary>
        public MonLineProtocolMessage(string measurement, MonLineProtocolMessageElement element) :
            this(measurement, new List<MonLineProtocolMessageElement>()
            {
                element
            })
        {
        }


        public MonLineProtocolMessage(string measurement, IList<MonLineProtocolMessageElement> elements)
        {
            _escapedMeasurement = MonInfluxUtils.EscapeChars(measurement, true, false, false, true, false, false);
            _elements = elements;
        }


        public StringBuilder ToMessage()
        {
            var message = new StringBuilder();

            // The flag puts a newline only between elements, so the message has no trailing
            // newline; an empty list yields an empty builder.
            var first = true;
            foreach (var element in _elements)
            {
                if (first)
                {
                    message.Append(
                        element.ToMessage(_escapedMeasurement));
                }
                else
                {
                    message.Append("\n");
                    message.Append(element.ToMessage(_escapedMeasurement));
                }

                first = false;
            }

            return message;
        }
    }
}
