using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
namespace 뵊
{
	internal abstract class 봐
	{
		private readonly 뵝 _session;

		public 봐(뵝 session)
		{
			_session = session;
		}

		protected abstract void 뵊(RhinoObject[] inspectedObjects);

		protected virtual GetObjectGeometryFilter 뵊()
		{
			return new GetObjectGeometryFilter(this.IsNotTrackedInstance);
		}

		public void 봕()
		{
			RhinoApp.WriteLine(볱.뵔());
			RhinoObject[] objects;
			if (this.SelectObjects(out objects) == Result.Success)
			{
				this.뵊(objects);
			}
		}

		private bool IsNotTrackedInstance(RhinoObject obj, GeometryBase geom, ComponentIndex compIndex)
		{
			return !_session.봕().볺().ContainsKey(obj.Id);
		}

		private Result SelectObjects(out RhinoObject[] objects)
		{
			string prompt = 볱.봕뵞();
			GetObject getObject = new GetObject();
			getObject.SetCommandPrompt(prompt);
			getObject.SubObjectSelect = false;
			getObject.GroupSelect = true;
			getObject.ReferenceObjectSelect = false;
			GetObjectGeometryFilter filter = this.뵊();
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
			for (int i = 0; i < getObject.ObjectCount; i = checked(i + 1))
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
