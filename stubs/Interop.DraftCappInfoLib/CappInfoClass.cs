// Stand-in for the CAD host's interop class CappInfoClass (Interop.DraftCappInfoLib.dll), which
// only the host installs: the drawing file's own text is taken as its process XML.
using System;
using System.IO;

namespace DraftCappInfoLib
{
    public class CappInfoClass
    {
        public void InfoToXmlString(string CappFileName, out string xmlString, out bool bRet)
        {
            try
            {
                xmlString = File.ReadAllText(CappFileName);
                bRet = true;
            }
            catch (Exception)
            {
                xmlString = "";
                bRet = false;
            }
        }

        public void CloseFile()
        {
        }
    }
}
