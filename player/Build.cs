// Helpers that build objects in code the way the editor would have saved them: blank art,
// serialized fields set by name.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GliderPlayer
{
    public static class Build
    {
        /// <summary>
        /// Creates a bare GameObject placed at (x, y, z) relative to its parent. A null parent
        /// leaves it as a root object.
        /// </summary>
        public static GameObject Object(string name, Transform parent, float x = 0f, float y = 0f, float z = 0f)
        {
            var go = new GameObject(name);
            // Passing false keeps the transform's local values rather than its world position, so
            // the localPosition set next is measured from the parent.
            go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(x, y, z);
            return go;
        }

        /// <summary>A UI object: a RectTransform of the given size at (x, y) in its parent.</summary>
        public static GameObject Ui(string name, Transform parent, float x = 0f, float y = 0f, float width = 100f, float height = 100f)
        {
            // Giving typeof(RectTransform) to the constructor makes the transform a RectTransform
            // from the start, which is why the cast on the next line succeeds.
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            var rect = (RectTransform)go.transform;
            rect.anchoredPosition = new Vector2(x, y);
            rect.sizeDelta = new Vector2(width, height);
            return go;
        }

        /// <summary>Adds a component and sets its fields: name, value, name, value...</summary>
        public static T Add<T>(GameObject go, params object[] fields) where T : Component
        {
            var component = go.AddComponent<T>();
            Set(component, fields);
            return component;
        }

        public static void Set(object target, params object[] fields)
        {
            // The arguments are read in pairs as a field name followed by its value, and each pair
            // goes to Engine.Set on the target. For example, ("_height", 10f, "_autoAdjustBlocks",
            // false) makes two calls. An odd count makes the last fields[i + 1] read throw
            // IndexOutOfRangeException, and a name that is not a string throws
            // InvalidCastException.
            for (int i = 0; i < fields.Length; i += 2) Engine.Set(target, (string)fields[i], fields[i + 1]);
        }

        /// <summary>
        /// A TMP label on a new UI object. When no size is given, the box is 600 by 60.
        /// </summary>
        public static TextMeshProUGUI Text(string name, Transform parent, string text, float x = 0f, float y = 0f, float width = 600f, float height = 60f)
        {
            var label = Ui(name, parent, x, y, width, height).AddComponent<TextMeshProUGUI>();
            label.text = text;
            return label;
        }

        public static Image Image(string name, Transform parent, Color color, float x = 0f, float y = 0f, float width = 100f, float height = 100f)
        {
            var image = Ui(name, parent, x, y, width, height).AddComponent<Image>();
            image.color = color;
            return image;
        }

        /// <summary>
        /// A 300 by 100 white Image with a Button on the same object. A non-null label adds a child
        /// text of the same size named name + "Label". A null label adds no text, so callers can
        /// build their own text child, as the Survey submit button does. A null onClick adds no
        /// listener, so callers can attach one after the handler's owner exists.
        /// </summary>
        public static Button Button(string name, Transform parent, string label, UnityAction onClick, float x = 0f, float y = 0f)
        {
            var image = Image(name, parent, Color.white, x, y, 300f, 100f);
            var button = image.gameObject.AddComponent<Button>();
            if (label != null) Text(name + "Label", image.transform, label, 0f, 0f, 300f, 100f);
            if (onClick != null) button.onClick.AddListener(onClick);
            return button;
        }

        public static Texture2D Texture(int width, int height, Color color)
        {
            // Each of the width * height pixels is set one at a time. For example, 64 by 24 makes
            // 1536 SetPixel calls.
            var texture = new Texture2D(width, height);
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++) texture.SetPixel(x, y, color);
            }
            return texture;
        }

        public static Material Material(Color color, Texture texture = null)
        {
            // Uses the "Standard" shader. A null texture leaves the material untextured, with only
            // the plain colour.
            return new Material(Shader.Find("Standard")) { color = color, mainTexture = texture };
        }

        /// <summary>Unity's built-in quad, with its vertex order: (-,-), (+,+), (+,-), (-,+).</summary>
        public static Mesh Quad()
        {
            // The two triangles (0, 1, 2) and (1, 0, 3) share the diagonal from (-,-) to (+,+).
            // Every normal points along -z, and the UVs put each corner at the matching corner of
            // the 0..1 texture square, so a whole texture fills the quad.
            return new Mesh
            {
                vertices = new[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, 0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f) },
                normals = new[] { new Vector3(0f, 0f, -1f), new Vector3(0f, 0f, -1f), new Vector3(0f, 0f, -1f), new Vector3(0f, 0f, -1f) },
                uv = new[] { new Vector2(0f, 0f), new Vector2(1f, 1f), new Vector2(1f, 0f), new Vector2(0f, 1f) },
                triangles = new[] { 0, 1, 2, 1, 0, 3 }
            };
        }

        /// <summary>A blank quad: mesh filter and renderer with a plain material.</summary>
        public static MeshRenderer Quad(GameObject go, Color color, Texture texture = null)
        {
            // Each call builds its own mesh and its own material, so recolouring one renderer's
            // sharedMaterial does not change any other renderer made here.
            go.AddComponent<MeshFilter>().sharedMesh = Quad();
            var renderer = go.AddComponent<MeshRenderer>();
            renderer.sharedMaterial = Material(color, texture);
            return renderer;
        }

        /// <summary>
        /// The size is in local units and scales with the transform. The default 1 by 1 matches the
        /// unit quad, so an object scaled to 20 by 4, like the goal, gets a 20 by 4 collider.
        /// </summary>
        public static BoxCollider2D Box(GameObject go, bool trigger = false, float width = 1f, float height = 1f)
        {
            var box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = trigger;
            box.size = new Vector2(width, height);
            return box;
        }

        public static AudioClip Silence(string name, float seconds)
        {
            // The sample count is seconds at 44100 Hz, mono and not streamed. For example, 4 s
            // gives 176400 samples and 0.5 s gives 22050.
            return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
        }

        public static AudioSource Source(string name, Transform parent, AudioClip clip, bool loop = false)
        {
            var source = Object(name, parent).AddComponent<AudioSource>();
            source.clip = clip;
            source.loop = loop;
            return source;
        }

        public static Gradient Gradient(Color from, Color to)
        {
            var gradient = new Gradient();
            // Two colour keys at 0 and 1, with alpha fixed at 1 at both ends, make an opaque blend
            // from 'from' to 'to'.
            gradient.SetKeys(new[] { new GradientColorKey(from, 0f), new GradientColorKey(to, 1f) }, new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });
            return gradient;
        }

        /// <summary>The mesh and material a 9 by 9 grid display draws into: a quad showing a 16 by 16 texture.</summary>
        public static GameObject GridDisplay(string name, Transform parent, float width, float height)
        {
            var go = Object(name, parent);
            // Scaling the unit quad by width by height sets the display's size. For example, the
            // goal block's 20 by 10 display covers 20 by 10 units.
            go.transform.localScale = new Vector3(width, height, 1f);
            Quad(go, Color.white, Texture(16, 16, Color.black));
            // GridDisplayScript receives a white 64 by 24 font texture and two gradients that run
            // from black up to the normal colour and the bonus colour.
            Add<Assets.Scripts.Level.Goal.GridDisplayScript>(go,
                "_fontTexture", Texture(64, 24, Color.white),
                "_gradientNormal", Gradient(Color.black, new Color(0f, 0.9f, 1f)),
                "_gradientBonus", Gradient(Color.black, new Color(1f, 0.8f, 0f)));
            return go;
        }
    }
}
