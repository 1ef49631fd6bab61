// Stand-in for Unity's Input System: InputActionAsset (the .inputactions asset: maps and control schemes, read from Unity's JSON layout).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    /// <summary>An asset of action maps, made from the .inputactions JSON with FromJson.</summary>
    public class InputActionAsset : ScriptableObject, IInputActionCollection2
    {
        internal readonly List<InputActionMap> m_ActionMaps = new List<InputActionMap>();
        internal readonly List<InputControlScheme> m_ControlSchemes = new List<InputControlScheme>();

        public ReadOnlyArray<InputActionMap> actionMaps => new ReadOnlyArray<InputActionMap>(m_ActionMaps);

        public ReadOnlyArray<InputControlScheme> controlSchemes => new ReadOnlyArray<InputControlScheme>(m_ControlSchemes);

        public static InputActionAsset FromJson(string json)
        {
            if (json == null)
            {
                throw new ArgumentNullException(nameof(json));
            }
            var asset = CreateInstance<InputActionAsset>();
            asset.LoadFromJson(json);
            return asset;
        }

        /// <summary>Replaces the asset's maps and control schemes with those of the JSON.</summary>
        public void LoadFromJson(string json)
        {
            foreach (InputActionMap map in m_ActionMaps)
            {
                map.Disable();
                map.m_Asset = null;
            }
            m_ActionMaps.Clear();
            m_ControlSchemes.Clear();
            InputActionJson.ReadAsset(this, json);
        }

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            if (actionNameOrId == null)
            {
                throw new ArgumentNullException(nameof(actionNameOrId));
            }
            int slash = actionNameOrId.IndexOf('/');
            if (slash >= 0)
            {
                InputActionMap map = FindActionMap(actionNameOrId.Substring(0, slash));
                InputAction inMap = map?.FindAction(actionNameOrId.Substring(slash + 1));
                if (inMap != null)
                {
                    return inMap;
                }
            }
            else
            {
                foreach (InputActionMap map in m_ActionMaps)
                {
                    InputAction found = map.FindAction(actionNameOrId);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            if (throwIfNotFound)
            {
                throw new ArgumentException($"No action '{actionNameOrId}' in '{this}'", nameof(actionNameOrId));
            }
            return null;
        }

        public InputAction FindAction(Guid guid)
        {
            foreach (InputActionMap map in m_ActionMaps)
            {
                InputAction found = map.FindAction(guid);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            if (nameOrId == null)
            {
                throw new ArgumentNullException(nameof(nameOrId));
            }
            Guid? wantedId = InputActionMap.ParseId(nameOrId);
            foreach (InputActionMap map in m_ActionMaps)
            {
                if (string.Equals(map.name, nameOrId, StringComparison.OrdinalIgnoreCase) || (wantedId.HasValue && map.id == wantedId.Value))
                {
                    return map;
                }
            }
            if (throwIfNotFound)
            {
                throw new ArgumentException($"Cannot find action map '{nameOrId}' in '{this}'", nameof(nameOrId));
            }
            return null;
        }

        public int FindBinding(InputBinding mask, out InputAction action)
        {
            foreach (InputActionMap map in m_ActionMaps)
            {
                int index = map.FindBinding(mask, out action);
                if (index >= 0)
                {
                    return index;
                }
            }
            action = null;
            return -1;
        }

        public void Enable()
        {
            foreach (InputActionMap map in m_ActionMaps)
            {
                map.Enable();
            }
        }

        public void Disable()
        {
            foreach (InputActionMap map in m_ActionMaps)
            {
                map.Disable();
            }
        }

        public IEnumerator<InputAction> GetEnumerator()
        {
            foreach (InputActionMap map in m_ActionMaps)
            {
                foreach (InputAction action in map.actions)
                {
                    yield return action;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal void AddMapInternal(InputActionMap map)
        {
            map.m_Asset = this;
            m_ActionMaps.Add(map);
        }
    }

    /// <summary>Reads and writes Unity's .inputactions JSON layout.</summary>
    internal static class InputActionJson
    {
        private static readonly JsonDocumentOptions ReadOptions = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip,
        };

        internal static readonly JsonWriterOptions WriteOptions = new JsonWriterOptions
        {
            Indented = true,
            IndentSize = 4,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };

        internal static JsonDocument Parse(string json) => JsonDocument.Parse(json, ReadOptions);

        internal static string Str(JsonElement element, string property)
        {
            if (element.ValueKind == JsonValueKind.Object && element.TryGetProperty(property, out JsonElement value))
            {
                return value.ValueKind == JsonValueKind.String ? value.GetString() : value.ValueKind == JsonValueKind.Null ? null : value.ToString();
            }
            return null;
        }

        private static bool Bool(JsonElement element, string property)
        {
            if (element.TryGetProperty(property, out JsonElement value))
            {
                return value.ValueKind == JsonValueKind.True || (value.ValueKind == JsonValueKind.String && bool.TryParse(value.GetString(), out bool parsed) && parsed);
            }
            return false;
        }

        private static IEnumerable<JsonElement> Array(JsonElement element, string property)
        {
            if (element.ValueKind == JsonValueKind.Object && element.TryGetProperty(property, out JsonElement value) && value.ValueKind == JsonValueKind.Array)
            {
                return value.EnumerateArray();
            }
            return new JsonElement[0];
        }

        internal static void ReadAsset(InputActionAsset asset, string json)
        {
            using JsonDocument document = Parse(json);
            JsonElement root = document.RootElement;
            string assetName = Str(root, "name");
            if (!string.IsNullOrEmpty(assetName))
            {
                asset.name = assetName;
            }
            foreach (InputActionMap map in ReadMaps(root))
            {
                asset.AddMapInternal(map);
            }
            foreach (JsonElement scheme in Array(root, "controlSchemes"))
            {
                var requirements = new List<InputControlScheme.DeviceRequirement>();
                foreach (JsonElement device in Array(scheme, "devices"))
                {
                    requirements.Add(new InputControlScheme.DeviceRequirement
                    {
                        controlPath = Str(device, "devicePath"),
                        isOptional = Bool(device, "isOptional"),
                        isOR = Bool(device, "isOR"),
                    });
                }
                asset.m_ControlSchemes.Add(new InputControlScheme(Str(scheme, "name"), requirements, Str(scheme, "bindingGroup")));
            }
        }

        internal static List<InputActionMap> ReadMaps(string json)
        {
            using JsonDocument document = Parse(json);
            return ReadMaps(document.RootElement);
        }

        private static List<InputActionMap> ReadMaps(JsonElement root)
        {
            var maps = new List<InputActionMap>();
            foreach (JsonElement mapJson in Array(root, "maps"))
            {
                string mapName = Str(mapJson, "name");
                var map = new InputActionMap(mapName);
                Guid? mapId = InputActionMap.ParseId(Str(mapJson, "id"));
                if (mapId.HasValue)
                {
                    map.id = mapId.Value;
                }
                foreach (JsonElement actionJson in Array(mapJson, "actions"))
                {
                    string actionName = Str(actionJson, "name");
                    Enum.TryParse(Str(actionJson, "type") ?? "Value", true, out InputActionType actionType);
                    // An action without an id gets one made from its map and action names, so it
                    // stays the same on every load. Unity gives such an action a new random id
                    // instead.
                    Guid actionId = InputActionMap.ParseId(Str(actionJson, "id")) ?? InputBinding.MakeId($"{mapName}/{actionName}");
                    var action = new InputAction(map, actionName, actionType, actionId)
                    {
                        expectedControlType = Str(actionJson, "expectedControlType"),
                        interactions = Str(actionJson, "interactions"),
                        processors = Str(actionJson, "processors"),
                        wantsInitialStateCheck = Bool(actionJson, "initialStateCheck"),
                    };
                    map.AddActionInternal(action);
                }
                string compositeAction = null;
                foreach (JsonElement bindingJson in Array(mapJson, "bindings"))
                {
                    var binding = new InputBinding
                    {
                        // Unity's serializer never yields null strings: missing texts read as "".
                        name = Str(bindingJson, "name") ?? string.Empty,
                        path = Str(bindingJson, "path") ?? string.Empty,
                        interactions = Str(bindingJson, "interactions") ?? string.Empty,
                        processors = Str(bindingJson, "processors") ?? string.Empty,
                        groups = Str(bindingJson, "groups") ?? string.Empty,
                        action = Str(bindingJson, "action"),
                        isComposite = Bool(bindingJson, "isComposite"),
                        isPartOfComposite = Bool(bindingJson, "isPartOfComposite"),
                        id = InputActionMap.ParseId(Str(bindingJson, "id")) ?? Guid.Empty,
                    };
                    if (binding.isComposite)
                    {
                        compositeAction = binding.action;
                    }
                    else if (binding.isPartOfComposite && string.IsNullOrEmpty(binding.action))
                    {
                        // Parts without an action belong to their composite's action.
                        binding.action = compositeAction;
                    }
                    map.AddBindingInternal(binding);
                }
                maps.Add(map);
            }
            return maps;
        }

        internal static string WriteMaps(IEnumerable<InputActionMap> maps)
        {
            return Write(writer =>
            {
                writer.WriteStartObject();
                WriteMapArray(writer, maps);
                writer.WriteEndObject();
            });
        }

        internal static string Write(Action<Utf8JsonWriter> write, bool indented = true)
        {
            using var stream = new MemoryStream();
            JsonWriterOptions options = WriteOptions;
            options.Indented = indented;
            using (var writer = new Utf8JsonWriter(stream, options))
            {
                write(writer);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        private static void WriteMapArray(Utf8JsonWriter writer, IEnumerable<InputActionMap> maps)
        {
            writer.WriteStartArray("maps");
            foreach (InputActionMap map in maps)
            {
                writer.WriteStartObject();
                writer.WriteString("name", map.name ?? string.Empty);
                writer.WriteString("id", map.id.ToString());
                writer.WriteStartArray("actions");
                foreach (InputAction action in map.m_Actions)
                {
                    writer.WriteStartObject();
                    writer.WriteString("name", action.name ?? string.Empty);
                    writer.WriteString("type", action.type.ToString());
                    writer.WriteString("id", action.id.ToString());
                    writer.WriteString("expectedControlType", action.expectedControlType ?? string.Empty);
                    writer.WriteString("processors", action.processors ?? string.Empty);
                    writer.WriteString("interactions", action.interactions ?? string.Empty);
                    writer.WriteBoolean("initialStateCheck", action.wantsInitialStateCheck);
                    writer.WriteEndObject();
                }
                writer.WriteEndArray();
                writer.WriteStartArray("bindings");
                foreach (InputBinding binding in map.m_Bindings)
                {
                    writer.WriteStartObject();
                    writer.WriteString("name", binding.name ?? string.Empty);
                    writer.WriteString("id", binding.id.ToString());
                    writer.WriteString("path", binding.path ?? string.Empty);
                    writer.WriteString("interactions", binding.interactions ?? string.Empty);
                    writer.WriteString("processors", binding.processors ?? string.Empty);
                    writer.WriteString("groups", binding.groups ?? string.Empty);
                    writer.WriteString("action", binding.action ?? string.Empty);
                    writer.WriteBoolean("isComposite", binding.isComposite);
                    writer.WriteBoolean("isPartOfComposite", binding.isPartOfComposite);
                    writer.WriteEndObject();
                }
                writer.WriteEndArray();
                writer.WriteEndObject();
            }
            writer.WriteEndArray();
        }
    }
}
