/*
 * Adds an XmlWriter extension that writes whatever the callback emits inside one named element.
 */
using System;
using System.Xml;

namespace RalsaRo.Util
{
    public static class XmlExtensions
    {
        public static void WriteElementWrapper(this XmlWriter xw, string elementName, Action body)
        {
            xw.WriteStartElement(elementName);
            body();
            xw.WriteEndElement();
        }
    }
}
