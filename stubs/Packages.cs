// Stand-in for the Unity packages this game uses (uGUI, Tilemaps, SceneManagement, Input System, TextMeshPro) and for
// the Cainos asset's inspector attributes: not the real packages, only the members the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Color color = Color.white;
    }

    public class Slider : Component
    {
        public float value;
    }
}

namespace UnityEngine.Tilemaps
{
    public class Tilemap : Component
    {
        public Color color = Color.white;
    }

    public class ITilemap { }

    public struct TileData
    {
        public Sprite sprite;
        public Matrix4x4 transform;
    }

    /// <summary>
    /// What a tilemap asks of a tile when it draws a cell; a subclass fills tileData.
    /// </summary>
    public class Tile : ScriptableObject
    {
        public virtual void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// The host's part: each scene's builder, registered under its name, makes what the scene file would hold.
        /// </summary>
        public static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();

        // The load is done at once.
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Engine.Load(sceneName);
            return new AsyncOperation { isDone = true };
        }
    }
}

namespace UnityEngine.InputSystem
{
    public class InputValue
    {
        private readonly object value;

        public InputValue(object value) { this.value = value; }

        public T Get<T>() => (T)value;
    }

    public class InputAction
    {
        public struct CallbackContext { }

        private bool enabled;

        public event Action<CallbackContext> performed;

        public void Enable() => enabled = true;

        public void Disable() => enabled = false;

        /// <summary>
        /// The host's key press: an enabled action reports it.
        /// </summary>
        public void Press()
        {
            if (enabled)
            {
                performed?.Invoke(new CallbackContext());
            }
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : Component
    {
        public string text = "";
    }
}

// Inspector layout only: no behaviour.
namespace Cainos.Common
{
    public class FoldoutGroupAttribute : Attribute
    {
        public FoldoutGroupAttribute(string groupName) { }
    }

    public class ShowInInspectorAttribute : Attribute { }

    public class DisableInEditModeAttribute : Attribute { }

    public class ButtonAttribute : Attribute
    {
        public ButtonAttribute(string name) { }
    }

    public class HorizontalGroupAttribute : Attribute
    {
        public HorizontalGroupAttribute(string group) { }
    }
}
