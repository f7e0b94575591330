// Stand-in for the Easy Save 2 asset's ES2Type, ES2Writer and ES2Reader (not its code): binary values, custom classes through ES2Type subclasses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

// Writes and reads one custom class. Subclasses (found by reflection in every loaded assembly) pass
// the class they handle to the constructor and need a parameterless constructor.
public abstract class ES2Type
{
    public Type type;

    protected ES2Type(Type type) { this.type = type; }

    public abstract void Write(object data, ES2Writer writer);
    public abstract object Read(ES2Reader reader);

    static readonly Dictionary<Type, ES2Type> known = new Dictionary<Type, ES2Type>();

    // The ES2Type for t, or null. A type not seen yet has the loaded assemblies scanned again.
    internal static ES2Type For(Type t)
    {
        lock (known) {
            if (known.TryGetValue(t, out ES2Type found)) return found;
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies()) {
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type c in types) {
                    if (c == null || c.IsAbstract || !typeof(ES2Type).IsAssignableFrom(c) || c.GetConstructor(Type.EmptyTypes) == null) continue;
                    ES2Type es2Type = (ES2Type)Activator.CreateInstance(c);
                    if (!known.TryGetValue(es2Type.type, out ES2Type had) || had == null) known[es2Type.type] = es2Type;
                }
            }
            if (!known.ContainsKey(t)) known[t] = null;
            return known[t];
        }
    }

    static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();

    // Instance fields, private ones and those of base classes included, that hold data (no engine objects, no delegates).
    internal static FieldInfo[] DataFields(Type t)
    {
        lock (fields) {
            if (fields.TryGetValue(t, out FieldInfo[] found)) return found;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type c = t; c != null && c != typeof(object) && c != typeof(ValueType); c = c.BaseType) {
                foreach (FieldInfo f in c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (!typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType) && !typeof(Delegate).IsAssignableFrom(f.FieldType)) list.Add(f);
                }
            }
            return fields[t] = list.ToArray();
        }
    }
}

public class ES2Writer
{
    readonly BinaryWriter w;

    public ES2Writer(BinaryWriter writer) { w = writer; }

    public void Write<T>(T data) { WriteValue(typeof(T), data); }

    // Primitives, strings and enums directly; arrays and lists as a count (-1 for null) and their
    // elements; other classes through their ES2Type, else field by field; class values after a
    // presence flag.
    void WriteValue(Type t, object v)
    {
        if (t == typeof(int)) w.Write((int)v);
        else if (t == typeof(float)) w.Write((float)v);
        else if (t == typeof(bool)) w.Write((bool)v);
        else if (t == typeof(long)) w.Write((long)v);
        else if (t == typeof(double)) w.Write((double)v);
        else if (t == typeof(byte)) w.Write((byte)v);
        else if (t.IsEnum) w.Write(Convert.ToInt64(v));
        else if (t == typeof(string)) {
            w.Write(v != null);
            if (v != null) w.Write((string)v);
        }
        else if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))) {
            Type element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
            IList list = (IList)v;
            w.Write(list == null ? -1 : list.Count);
            if (list != null) foreach (object item in list) WriteValue(element, item);
        }
        else {
            if (!t.IsValueType) {
                w.Write(v != null);
                if (v == null) return;
            }
            ES2Type es2Type = ES2Type.For(t);
            if (es2Type != null) es2Type.Write(v, this);
            else foreach (FieldInfo f in ES2Type.DataFields(t)) WriteValue(f.FieldType, f.GetValue(v));
        }
    }
}

public class ES2Reader
{
    readonly BinaryReader r;

    public ES2Reader(BinaryReader reader) { this.r = reader; }

    public T Read<T>() { return (T)ReadValue(typeof(T)); }

    object ReadValue(Type t)
    {
        if (t == typeof(int)) return r.ReadInt32();
        if (t == typeof(float)) return r.ReadSingle();
        if (t == typeof(bool)) return r.ReadBoolean();
        if (t == typeof(long)) return r.ReadInt64();
        if (t == typeof(double)) return r.ReadDouble();
        if (t == typeof(byte)) return r.ReadByte();
        if (t.IsEnum) return Enum.ToObject(t, r.ReadInt64());
        if (t == typeof(string)) return r.ReadBoolean() ? r.ReadString() : null;
        if (t.IsArray) {
            int count = r.ReadInt32();
            if (count < 0) return null;
            Array array = Array.CreateInstance(t.GetElementType(), count);
            for (int i = 0; i < count; i++) array.SetValue(ReadValue(t.GetElementType()), i);
            return array;
        }
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
            int count = r.ReadInt32();
            if (count < 0) return null;
            IList list = (IList)Activator.CreateInstance(t);
            for (int i = 0; i < count; i++) list.Add(ReadValue(t.GetGenericArguments()[0]));
            return list;
        }
        if (!t.IsValueType && !r.ReadBoolean()) return null;
        ES2Type es2Type = ES2Type.For(t);
        if (es2Type != null) return es2Type.Read(this);
        // Field by field into a fresh object (parameterless constructor if there is one).
        object o = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        foreach (FieldInfo f in ES2Type.DataFields(t)) f.SetValue(o, ReadValue(f.FieldType));
        return o;
    }
}
