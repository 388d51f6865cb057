using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
namespace AlnoNor
{
	internal abstract class RemoveObjectsStepBase
	{
		private readonly EditSession _session;

		public RemoveObjectsStepBase(EditSession session)
		{
			_session = session;
		}

		protected abstract void ProcessObjects(RhinoObject[] inspectedObjects);

		protected virtual GetObjectGeometryFilter GetGeometryFilter()
		{
			return new GetObjectGeometryFilter(this.IsNotOutsideObject);
		}

		public void Run()
		{
			RhinoApp.WriteLine(Messages.RemoveObjectsCaption());
			RhinoObject[] objects;
			if (this.SelectObjects(out objects) == Result.Success)
			{
				this.ProcessObjects(objects);
			}
		}

		private bool IsNotOutsideObject(RhinoObject obj, GeometryBase geom, ComponentIndex compIndex)
		{
			return !_session.GetStateTracker().OutsideObjects().ContainsKey(obj.Id);
		}

		private Result SelectObjects(out RhinoObject[] objects)
		{
			string prompt = Messages.SelectObjectsToRemovePrompt();
			GetObject getObject = new GetObject();
			getObject.SetCommandPrompt(prompt);
			getObject.SubObjectSelect = false;
			getObject.GroupSelect = true;
			getObject.ReferenceObjectSelect = false;
			GetObjectGeometryFilter filter = this.GetGeometryFilter();
			if (filter != null)
			{
				getObject.SetCustomGeometryFilter(filter);
			}
			GetResult result = GetResult.Option;
			while (result == GetResult.Option)
			{
				result = getObject.GetMultiple(1, 0);
			}
			List<RhinoObject> list = new List<RhinoObject>();
			if (result != GetResult.Object || getObject.ObjectCount == 0)
			{
				objects = list.ToArray();
				return Result.Failure;
			}
			for (int i = 0; i < getObject.ObjectCount; i++)
			{
				ObjRef objRef = getObject.Object(i);
				if (objRef != null)
				{
					list.Add(objRef.Object());
				}
			}
			objects = list.ToArray();
			return Result.Success;
		}
	}
}
