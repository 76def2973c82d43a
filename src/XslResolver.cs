/*
 * Resolver that ignores any credentials set on it and resolves every entity to null. Its static
 * base URI is the folder holding this assembly.
 */
using System;
using System.IO;
using System.Net;

namespace AlviVik.XAMLUtilities
{
    public class XslResolver : System.Xml.XmlResolver
    {
        public static readonly Uri OfficialBaseUri = new Uri(Path.GetDirectoryName(typeof(XslResolver).Assembly.Location));

        public override System.Net.ICredentials Credentials
        {
            set { }
        }

        public override object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn)
        {
            return null;
        }
    }
}
