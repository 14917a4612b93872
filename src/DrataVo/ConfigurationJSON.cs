/*
 * Plain settings bag with a public parameterless constructor and public get/set properties, the
 * shape Newtonsoft.Json needs to fill it from JSON; it holds a description, server addresses, two
 * sets of FTP fields and a version number.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;

using System.Management;
using System.Security.Cryptography;

using ZedGraph;
using Newtonsoft.Json;
using System.Data.SqlTypes;
using System.Net.Http;

namespace DrataVo
{
    class ConfigurationJSON
    {
        public ConfigurationJSON() { }
        public string Description { get; set; }
        public string FileServerIP { get; set; }
        public string TimeServer { get; set; }
        public string FTPServerIP { get; set; }
        public string FTPServerName { get; set; }
        public string FTPUserName { get; set; }
        public string FTPServerIP2 { get; set; }
        public string FTPServerName2 { get; set; }
        public string FTPUserName2 { get; set; }
        /// <summary>
        /// Being an int, this stays 0 when the JSON omits it.
        /// </summary>
        public int Version { get; set; }

    }

}
