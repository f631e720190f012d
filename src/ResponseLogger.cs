using System;
using System.ComponentModel;
using System.Web;
using System.Web.Services;
using System.Xml;

using GoldPocket.Util.Tracing;

namespace ZALRIMEX.ResponseLogger.WebService
{
	/// <summary>
	/// Summary description for ResponseLogger.
	/// </summary>
	public class ResponseLogger : System.Web.Services.WebService
	{
		public const string SEMICOLON_DELIMITER = "*|~";
		public const string LOG_DELIMITER = "|";
		public const char	EQUALS = '=';
		public const char	QUOTES = '"';
		public const char	FORWARDSLASH = '/';
		public const char	RIGHTANGLEBRACKET = '>';

        private System.ComponentModel.IContainer components = null;
        public ResponseLogger()
        {
            //This call is required by the Web Services Designer.
            InitializeComponent();
        }

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		}

		/// <summary>
		/// This implementation is required as per the ASP.NET webservice documentation
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);		
		}
		
		/// <summary>
		/// Receive a URL which indicates how the customer responded to the mailing
		/// The URL will look like :
		/// http://[server-name]/ResponseServlet/ResponseLogger.asmx/HandleResponse?value="[Response Info]"
		/// </summary>
		/// <param name="param"></param>
		/// <returns></returns>
		[WebMethod]
		public XmlNode HandleResponse(string param)
		{
			// The same reply is returned on success and on failure.
			string xmlString = "<Res val=\"i:0\"/>";
			
			XmlDataDocument xmlDataDoc = new XmlDataDocument();
			xmlDataDoc.LoadXml(xmlString);

			try
			{
				//Extract the parameters from the URL.
				String[] arr = param.Split(EQUALS);
				String val = arr[arr.Length - 1];

				//Clean the String
				val = val.TrimEnd(QUOTES, FORWARDSLASH, RIGHTANGLEBRACKET);
				val = val.Trim();
				// The second TrimEnd removes a quote that sat before trailing whitespace, e.g.
				// `abc" ` becomes `abc`. A leading quote stays attached to the first name.
				val = val.TrimEnd(QUOTES);

				string responseRecordString = FormStringToBeLogged(val);
				// The first call constructs the queue, reads the configuration and starts its
				// thread.
				LogQueue.GetInstance().AddToQueue(responseRecordString);

            
				return xmlDataDoc;
			}
			catch(Exception e)
			{
				TraceWrapper.TraceError("Exception: " + e.ToString() + "For: " +  param);
				return xmlDataDoc;
			}
		}

		private string FormStringToBeLogged(string arg)
		{
			// This uses the server culture's default date format.
			string logString = DateTime.UtcNow.ToString();
			String[] nameValuePairs = arg.Split(';');
			for (int i = 0; i < nameValuePairs.Length; i++)
			{
				// Only the first ':' splits a pair, so "t:12:30" logs "12:30". Pairs with no colon
				// or a blank value are skipped. Names are not logged, so a value's field position
				// depends on which pairs came before it.
				int index = nameValuePairs[i].IndexOf(":");
				//if ":" is not missing and the string is "name:value"
				if (index != -1)
				{
					string name = nameValuePairs[i].Substring(0,index);
					string val = nameValuePairs[i].Substring(index+1);
					if (val.Trim() != "")
					{	
						logString = logString + LOG_DELIMITER;
						if (name.Equals("s"))	//SourceCode
						{
							// ';' separates pairs, so a source code carries "*|~" in its place. It
							// is restored after splitting: "s:A*|~B" logs "A;B".
							val = val.Replace(SEMICOLON_DELIMITER, ";");
							logString = logString + val.Trim();
						}
						else
						{
							logString = logString + val.Trim();
						}
					}
				}
			}
			return logString;
		}
	}
}
