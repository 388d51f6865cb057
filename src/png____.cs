using System;
using Rhino;
namespace 뵊
{
	internal static class 봺
	{
		private static uint _recordSerial;
		private static bool _endFailed;

		private static uint RecordSerial()
		{
			return _recordSerial;
		}

		private static void SetRecordSerial(uint value)
		{
			_recordSerial = value;
		}

		public static void 봕(uint inheritUndoRecordSerialNumber)
		{
			SetRecordSerial(inheritUndoRecordSerialNumber);
		}

		public static void 봕()
		{
			SetRecordSerial(RecordSerial() + 1U);
		}

		public static void 뵊(RhinoDoc document)
		{
			document.ClearUndoRecords(RecordSerial(), true);
		}

		public static void 뵊(RhinoDoc document, bool immediately = false)
		{
			봺.IdleEnder ender = new 봺.IdleEnder();
			ender.Document = document;
			if (!_endFailed && !ender.Document.UndoRecordingIsActive)
			{
				return;
			}
			if (immediately)
			{
				ender.End(null, EventArgs.Empty);
				return;
			}
			RhinoApp.Idle -= new EventHandler(ender.End);
			RhinoApp.Idle += new EventHandler(ender.End);
		}

		public class ad : IDisposable
		{
			private readonly RhinoDoc _document;

			public ad(string undoRecordName, RhinoDoc document)
			{
				_document = document;
				봺.SetRecordSerial(document.BeginUndoRecord(undoRecordName));
			}

			public void Dispose()
			{
				bool flag = !_document.EndUndoRecord(봺.RecordSerial());
				봺._endFailed = flag;
				if (flag)
				{
					RhinoApp.WriteLine(string.Format(a.bl.뵔봪(), 봺.RecordSerial()));
				}
			}
		}

		public class ae : IDisposable
		{
			private readonly RhinoDoc _document;
			private readonly uint _serial;

			public ae(string undoRecordName, RhinoDoc document)
			{
				_document = document;
				_serial = document.BeginUndoRecord(undoRecordName);
			}

			public void Dispose()
			{
				_document.EndUndoRecord(_serial);
			}
		}

		private sealed class IdleEnder
		{
			public RhinoDoc Document;

			internal void End(object sender, EventArgs e)
			{
				RhinoApp.Idle -= new EventHandler(this.End);
				if (Document.UndoRecordingIsActive)
				{
					if (Document.EndUndoRecord(Document.CurrentUndoRecordSerialNumber))
					{
						봺._endFailed = false;
						return;
					}
				}
				else
				{
					봺._endFailed = false;
				}
			}
		}
	}
}
