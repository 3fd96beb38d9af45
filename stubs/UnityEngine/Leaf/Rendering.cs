// Stand-in for Unity's rendering components: Renderer, MeshRenderer, Camera, Canvas, CanvasRenderer, Animator, ParticleSystem, RectTransformUtility. Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4,
    }

    public class Renderer : Component
    {
        Material m_shared;
        Material[] m_instances;

        public Material sharedMaterial
        {
            get
            {
                if (m_shared == null)
                {
                    m_shared = new Material(Shader.Find("Standard"));
                }
                return m_shared;
            }
            set
            {
                m_shared = value;
                m_instances = null;
            }
        }

        // Like Unity, the first read makes an instance of the shared material for this renderer.
        public Material[] materials
        {
            get
            {
                if (m_instances == null)
                {
                    m_instances = new Material[] { new Material(sharedMaterial) };
                }
                return m_instances;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Camera : Behaviour
    {
        // Fixed screen mapping: 100 pixels per world unit in the camera's plane, screen centre on its axis.
        const float PixelsPerUnit = 100f;

        public float fieldOfView { get; set; } = 60f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

        static IEnumerable<Camera> Enabled()
        {
            foreach (Camera c in FindObjectsOfType<Camera>())
            {
                if (c.enabled && c.gameObject.activeInHierarchy)
                {
                    yield return c;
                }
            }
        }

        public static Camera main
        {
            get
            {
                // Unity's Camera.main looks only at cameras tagged MainCamera, but this stub takes
                // the first enabled, active camera whatever its tag.
                foreach (Camera c in Enabled())
                {
                    return c;
                }
                return null;
            }
        }

        public static Camera[] allCameras
        {
            get { return new List<Camera>(Enabled()).ToArray(); }
        }

        static Vector2 Centre
        {
            get { return new Vector2(Screen.width / 2f, Screen.height / 2f); }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector2 c = Centre;
            Vector3 local = new Vector3((position.x - c.x) / PixelsPerUnit, (position.y - c.y) / PixelsPerUnit, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector2 c = Centre;
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(local.x * PixelsPerUnit + c.x, local.y * PixelsPerUnit + c.y, local.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            position.z = 1f;
            return new Ray(transform.position, ScreenToWorldPoint(position) - transform.position);
        }
    }

    public class Canvas : Behaviour
    {
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }
    }

    public class CanvasRenderer : Component
    {
        float alpha = 1f;

        public float GetAlpha()
        {
            return alpha;
        }

        public void SetAlpha(float a)
        {
            alpha = a;
        }
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime { get; set; }
    }

    // There are no animation clips: every state lasts one second of game time from Play (or from creation).
    public class Animator : Behaviour
    {
        float startTime = -1f;

        /// <summary>
        /// The state name is ignored in this stub, where Unity switches to that state; here the
        /// call only restarts the one-second timer.
        /// </summary>
        public void Play(string stateName)
        {
            startTime = Time.time;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (startTime < 0f)
            {
                startTime = Time.time;
            }
            return new AnimatorStateInfo { normalizedTime = Time.time - startTime };
        }
    }

    public class ParticleSystem : Component
    {
        public float duration { get; set; } = 5f;
    }

    public static class RectTransformUtility
    {
        // Bounds of child's rect in root's space (rotation and scale are not taken into account).
        public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child)
        {
            Vector3 centre = child.position - root.position;
            Vector3 size = Vector3.zero;
            RectTransform rt = child as RectTransform;
            if (rt != null)
            {
                Rect r = rt.rect;
                centre += (Vector3)r.center;
                size = new Vector3(r.width, r.height, 0f);
            }
            return new Bounds(centre, size);
        }
    }
}
