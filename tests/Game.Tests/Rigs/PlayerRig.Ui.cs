using System;
using System.Reflection;
using UI;
using UnityEngine;

/// <summary>
/// The HUD pieces the player's interaction shows: the context prompt (ContextController) and the
/// equipment slots, with blank children for their texts, images and panels.
/// </summary>
public static partial class PlayerRig
{
    private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>
    /// Gives each unset serialized reference of a UI component a blank child (a GameObject, or a
    /// child with that component, filled the same way), a blank asset or an empty array.
    /// </summary>
    public static T Blank<T>(GameObject go, int depth = 2) where T : Component
    {
        T component = go.GetComponent<T>() ?? go.AddComponent<T>();
        Blank(component, depth);
        return component;
    }

    private static void Blank(Component component, int depth)
    {
        for (Type t = component.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (FieldInfo field in t.GetFields(Fields | BindingFlags.DeclaredOnly))
            {
                if (!field.IsPublic && !field.IsDefined(typeof(SerializeField)) || field.GetValue(component) is UnityEngine.Object o && o != null)
                {
                    continue;
                }
                Type type = field.FieldType;
                if (type.IsArray && field.GetValue(component) == null)
                {
                    field.SetValue(component, Array.CreateInstance(type.GetElementType(), 0));
                }
                else if (type == typeof(GameObject))
                {
                    field.SetValue(component, Host.Child(component.gameObject, field.Name));
                }
                else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && depth > 0)
                {
                    GameObject child = Host.Child(component.gameObject, field.Name, type == typeof(Transform) ? new Type[0] : new[] { type });
                    Component made = child.GetComponent(type);
                    Blank(made, depth - 1);
                    field.SetValue(component, made);
                }
                else if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    field.SetValue(component, ScriptableObject.CreateInstance(type));
                }
                else if (!type.IsValueType && type != typeof(string) && !typeof(UnityEngine.Object).IsAssignableFrom(type)
                         && field.GetValue(component) == null && type.GetConstructor(Type.EmptyTypes) != null)
                {
                    field.SetValue(component, Activator.CreateInstance(type));
                }
            }
        }
    }

    /// <summary>The context prompt: primary and secondary displays, two button prompts, icons.</summary>
    public static ContextController Context()
    {
        Single<ContextController>(go =>
        {
            ContextController context = Blank<ContextController>(go);
            Host.Set(Host.Get<ButtonPrompt>(context, "buttonPrompt"), "inputActionReference", InputManager.Use);
            Host.Set(Host.Get<ButtonPrompt>(context, "buttonPrompt2"), "inputActionReference", InputManager.Use2);
        });
        return UnityEngine.Object.FindObjectOfType<ContextController>();
    }

    /// <summary>
    /// The HUD's equipment slots: each slot with its durability bar and a button prompt (swap
    /// weapon, as the scene sets it), the rest blank.
    /// </summary>
    public static EquipmentSlotUI Slots()
    {
        return Host.Build("EquipmentSlotUI", go =>
        {
            EquipmentSlotUI slots = go.AddComponent<EquipmentSlotUI>();
            foreach (string name in new[] { "weapon1Slot", "weapon2Slot", "helmetSlot", "armorSlot", "bootsSlot", "glovesSlot" })
            {
                GameObject child = Host.Child(go, name);
                GameObject prompt = Host.Child(child, "ButtonPrompt");
                Host.Add<ButtonPrompt>(prompt, ("inputActionReference", InputManager.SwapWeapon));
                Blank<ButtonPrompt>(prompt);
                Host.Set(slots, name, Host.Add<SlotUI>(child, ("DurabilityBar", Bar(child, "Durability")), ("ButtonPrompt", prompt.GetComponent<ButtonPrompt>())));
                Blank<SlotUI>(child);
            }
        }).GetComponent<EquipmentSlotUI>();
    }
}
