using System;
using Rhino;
namespace 뵊
{
	internal class 뵒
	{
		private readonly 뵝 _session;

		public 뵒(뵝 session)
		{
			_session = session;
		}

		public void 뵊()
		{
			RhinoDoc.CloseDocument -= new EventHandler<DocumentEventArgs>(this.OnCloseDocument);
			RhinoDoc.CloseDocument += new EventHandler<DocumentEventArgs>(this.OnCloseDocument);
		}

		private void OnCloseDocument(object document, DocumentEventArgs e)
		{
			if (_session.봁().RuntimeSerialNumber == e.DocumentSerialNumber && 볶.뵆())
			{
				뵝 block = 볶.뵊();
				RhinoApp.WriteLine(a.bl.볽뵑() + block.볪() + a.bl.볽봰());
				block.봏();
			}
		}

		public void 봕()
		{
			RhinoDoc.CloseDocument -= new EventHandler<DocumentEventArgs>(this.OnCloseDocument);
		}
	}
}
