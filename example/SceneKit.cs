/*
 * Creates the objects that scene builders place and fills in what they leave unset. Object makes a
 * named GameObject, optionally parented, and Add returns a component on such an object. Fill walks
 * a component's serialized fields by reflection and hands each empty one to New or NewArray. For
 * game behaviours, New calls Fill again one depth level lower, so a nested chain of behaviours is
 * filled only as far as the starting depth allows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// What a saved scene holds beyond the builders' own lines: every inspector field of an engine type
/// (GameObject, a component, or an array of them) that the builder leaves empty gets a blank child
/// object, as the scene's hierarchy would hold it; [Serializable] classes get an instance.
/// </summary>
public static class SceneKit
{
    public static GameObject Object(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        if (parent != null)
            go.transform.parent = parent;
        return go;
    }

    public static T Add<T>(string name, Transform parent = null) where T : Component
    {
        var go = Object(name, parent);
        // If the new object already carries the component, such as its Transform, that one is
        // returned instead of adding a second.
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    /// <summary>Fills the empty inspector fields of a game component, and of the game components it creates, depth levels down.</summary>
    public static T Fill<T>(T component, int arrayLength = 2, int depth = 4) where T : Component
    {
        foreach (FieldInfo field in InspectorFields(component.GetType()))
        {
            // Unity objects override ==, so a destroyed reference counts as null here and is
            // replaced like an empty field.
            if (field.GetValue(component) is object value && !(value is UnityEngine.Object o && o == null))
            {
                // An array the builder sized keeps its length; its empty entries are filled.
                if (value is Array a && IsSceneType(field.FieldType.GetElementType()))
                {
                    // An empty array of a scene type gets arrayLength entries, two by default,
                    // named after the field plus 0 and 1.
                    if (a.Length == 0)
                        a = Array.CreateInstance(field.FieldType.GetElementType(), arrayLength);
                    for (int i = 0; i < a.Length; i++)
                        if (a.GetValue(i) == null)
                            a.SetValue(New(field.FieldType.GetElementType(), field.Name + i, component.transform, depth), i);
                    // This is written back because a may now be a new array.
                    field.SetValue(component, a);
                }
                // All other values already set stay as the builder left them, including lists and
                // arrays of other types.
                continue;
            }

            Type type = field.FieldType;
            if (IsSceneType(type))
                field.SetValue(component, New(type, field.Name, component.transform, depth));
            else if (type.IsArray && IsSceneType(type.GetElementType()))
                field.SetValue(component, NewArray(type.GetElementType(), field.Name, component.transform, arrayLength, depth));
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                field.SetValue(component, Activator.CreateInstance(type));
            else if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !type.IsArray
                     && type.Assembly != typeof(object).Assembly && type.GetConstructor(Type.EmptyTypes) != null)
                field.SetValue(component, Activator.CreateInstance(type));
        }
        return component;
    }

    static IEnumerable<FieldInfo> InspectorFields(Type type)
    {
        // The walk stops at the engine's own base classes, so only fields declared in game types
        // are filled.
        for (Type t = type; t != null && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                // Only fields the inspector would show are filled: public or [SerializeField], and
                // not readonly, [NonSerialized] or [HideInInspector].
                if (serialized && !f.IsInitOnly && !f.Attributes.HasFlag(FieldAttributes.NotSerialized) && !f.IsDefined(typeof(HideInInspector), false))
                    yield return f;
            }
        }
    }

    static bool IsSceneType(Type type) =>
        type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type == typeof(Sprite) || type == typeof(Material);

    /// <summary>A blank placeholder sprite, as missing art.</summary>
    public static Sprite BlankSprite(string name)
    {
        var sprite = Sprite.Create(new Texture2D(1, 1, TextureFormat.RGBA32, false), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f), 1);
        sprite.name = name;
        return sprite;
    }

    static object New(Type type, string name, Transform parent, int depth)
    {
        if (type == typeof(Sprite))
            return BlankSprite(name);
        if (type == typeof(Material))
            return new Material(Shader.Find("UI/Default"));
        GameObject go = Object(name, parent);
        if (type == typeof(GameObject))
            return go;
        Component c = go.GetComponent(type) ?? go.AddComponent(type);
        // Nested calls always pass an array length of 2, whatever the caller gave. With the
        // default depth of 4, the chain goes 3, 2, 1, 0, and a component created at depth 0 stays
        // blank.
        if (depth > 0 && c is MonoBehaviour && type.Assembly != typeof(GameObject).Assembly)
            Fill(c, 2, depth - 1);
        return c;
    }

    static Array NewArray(Type element, string name, Transform parent, int length, int depth)
    {
        Array array = Array.CreateInstance(element, length);
        // Each element gets its own object under the same parent, named with its index.
        for (int i = 0; i < length; i++)
            array.SetValue(New(element, name + i, parent, depth), i);
        return array;
    }
}
