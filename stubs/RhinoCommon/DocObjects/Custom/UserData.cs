// Stand-in for the host's API (RhinoCommon): plug-in data attached to object attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Rhino.FileIO;
using Rhino.Geometry;

namespace Rhino.DocObjects.Custom
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ClassIdAttribute : Attribute
    {
        public ClassIdAttribute(string id) { Id = new Guid(id); }
        public Guid Id { get; }
    }

    public abstract class UserData : IDisposable
    {
        public virtual string Description => GetType().Name;
        public virtual bool ShouldWrite => false;
        public Transform Transform { get; protected set; } = Rhino.Geometry.Transform.Identity;

        /// <summary>The id in the ClassId attribute (else the type's Guid): how a file finds the class again.</summary>
        public Guid ClassId => GetType().GetCustomAttribute<ClassIdAttribute>()?.Id ?? GetType().GUID;

        protected virtual void OnDuplicate(UserData source) { }
        protected virtual void OnTransform(Transform transform) { Transform = transform * Transform; }
        protected virtual bool Write(BinaryArchiveWriter archive) => true;
        protected virtual bool Read(BinaryArchiveReader archive) => true;

        internal void OnTransform(Transform xform, bool fromHost) => OnTransform(xform);

        /// <summary>A new instance of the same class made by its parameterless constructor, then OnDuplicate.</summary>
        internal UserData Copy()
        {
            var copy = (UserData)Activator.CreateInstance(GetType(), true);
            copy.OnDuplicate(this);
            return copy;
        }

        internal bool WriteTo(BinaryArchiveWriter archive) => Write(archive);
        internal bool ReadFrom(BinaryArchiveReader archive) => Read(archive);

        internal static Type FindClass(Guid classId) =>
            AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
                .FirstOrDefault(t => typeof(UserData).IsAssignableFrom(t) && !t.IsAbstract && t.GetCustomAttribute<ClassIdAttribute>()?.Id == classId);

        public void Dispose() { }
    }

    public class UserDataList : IEnumerable<UserData>
    {
        readonly List<UserData> items = new List<UserData>();
        internal UserDataList(object owner) { }

        /// <summary>Attaches the data; a second one of the same class replaces nothing and is refused.</summary>
        public bool Add(UserData userdata)
        {
            if (userdata == null || items.Contains(userdata) || items.Any(d => d.GetType() == userdata.GetType())) return false;
            items.Add(userdata);
            return true;
        }

        internal void Attach(UserData userdata) => items.Add(userdata);

        public UserData Find(Type userdataType) => items.FirstOrDefault(d => userdataType.IsInstanceOfType(d));

        public bool Remove(UserData userdata) => items.Remove(userdata);

        public IEnumerator<UserData> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
