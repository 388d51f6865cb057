using System;
using Rhino;
namespace AlnoNor
{
	internal static class UndoRecords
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

		public static void InheritRecord(uint inheritUndoRecordSerialNumber)
		{
			SetRecordSerial(inheritUndoRecordSerialNumber);
		}

		public static void NextRecord()
		{
			SetRecordSerial(RecordSerial() + 1U);
		}

		public static void ClearRecords(RhinoDoc document)
		{
			document.ClearUndoRecords(RecordSerial(), true);
		}

		public static void EndPendingRecord(RhinoDoc document, bool immediately = false)
		{
			UndoRecords.IdleEnder ender = new UndoRecords.IdleEnder();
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

		public class SharedRecord : IDisposable
		{
			private readonly RhinoDoc _document;

			public SharedRecord(string undoRecordName, RhinoDoc document)
			{
				_document = document;
				UndoRecords.SetRecordSerial(document.BeginUndoRecord(undoRecordName));
			}

			public void Dispose()
			{
				bool failed = !_document.EndUndoRecord(UndoRecords.RecordSerial());
				UndoRecords._endFailed = failed;
				if (failed)
				{
					RhinoApp.WriteLine(string.Format(Strings.EndUndoRecordFailedFormat(), UndoRecords.RecordSerial()));
				}
			}
		}

		public class Record : IDisposable
		{
			private readonly RhinoDoc _document;
			private readonly uint _serial;

			public Record(string undoRecordName, RhinoDoc document)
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
						UndoRecords._endFailed = false;
						return;
					}
				}
				else
				{
					UndoRecords._endFailed = false;
				}
			}
		}
	}
}
