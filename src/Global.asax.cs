using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using GoldPocket.Util.Tracing;

namespace ZALRIMEX.ResponseLogger.WebService
{
	/// <summary>
	/// Summary description for Global.
	/// </summary>
	public class Global : System.Web.HttpApplication
	{
 
		private System.ComponentModel.IContainer components = null;

		public Global()
		{
			// Only the component container is built here. The log queue is not started with the
			// application; it is created on the first call to LogQueue.GetInstance.
			InitializeComponent();
		}	
		
		/// <summary>
		/// ASP.NET binds these empty handlers by name. They do nothing.
		/// </summary>
		protected void Application_Start(Object sender, EventArgs e)
		{

		}
 
		protected void Session_Start(Object sender, EventArgs e)
		{

		}

		protected void Application_BeginRequest(Object sender, EventArgs e)
		{

		}

		protected void Application_EndRequest(Object sender, EventArgs e)
		{

		}

		protected void Application_AuthenticateRequest(Object sender, EventArgs e)
		{

		}

		protected void Application_Error(Object sender, EventArgs e)
		{

		}

		protected void Session_End(Object sender, EventArgs e)
		{

		}

		protected void Application_End(Object sender, EventArgs e)
		{

		}
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.components = new System.ComponentModel.Container();
		}
	}
}
