using System;
using Rhino;
namespace AlnoNor
{
	internal class DocumentCloseWatcher
	{
		private readonly EditSession _session;

		public DocumentCloseWatcher(EditSession session)
		{
			_session = session;
		}

		public void Subscribe()
		{
			RhinoDoc.CloseDocument -= new EventHandler<DocumentEventArgs>(this.OnCloseDocument);
			RhinoDoc.CloseDocument += new EventHandler<DocumentEventArgs>(this.OnCloseDocument);
		}

		private void OnCloseDocument(object sender, DocumentEventArgs e)
		{
			if (_session.GetDocument().RuntimeSerialNumber == e.DocumentSerialNumber && StateStack.HasAny())
			{
				EditSession session = StateStack.Current();
				RhinoApp.WriteLine(Strings.DocumentClosedWhileEditingPrefix() + session.GetDisplayName() + Strings.EditCancelledSuffix());
				session.CancelAndExit();
			}
		}

		public void Unsubscribe()
		{
			RhinoDoc.CloseDocument -= new EventHandler<DocumentEventArgs>(this.OnCloseDocument);
		}
	}
}
