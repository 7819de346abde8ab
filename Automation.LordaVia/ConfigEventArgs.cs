/*
 * Carries a configuration path to event handlers; the path is set once in the constructor, stored
 * as given even when null, and read-only afterwards.
 */
using System;

namespace Automation.LordaVia
{
    public class ConfigEventArgs : EventArgs
    {
        private string m_path;

        public ConfigEventArgs(string path)
        {
            m_path = path;
        }
        public string Path
        {
            get { return m_path; }
        }
    }
}
