// Stand-in for Unity (UnityEngine.UI, TextMeshPro, the Visual Effect Graph, VolumetricLines and
// scene loading): the UI parts keep what is set on them and draw nothing; Select makes a control
// the selected one; LoadScene loads the scene that the host registered under that index.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        /// <summary>
        /// The control that keyboard and gamepad navigation acts on.
        /// </summary>
        public static Selectable selected { get; private set; }

        public void Select() => selected = this;
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Sprite overrideSprite;
        public float fillAmount = 1f;
    }

    public class Slider : Selectable
    {
        public float value;
        public float maxValue = 1f;
    }

    public class Text : MonoBehaviour
    {
        public string text = "";
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.VFX
{
    public class VisualEffect : Behaviour
    {
        public bool playing;

        /// <summary>
        /// Falls to 0 once the effect is stopped.
        /// </summary>
        public int aliveParticleCount => playing ? 1 : 0;

        public void Play() => playing = true;
        public void Stop() => playing = false;
    }
}

namespace VolumetricLines
{
    public class VolumetricLineBehavior : MonoBehaviour
    {
        public Vector3 StartPos;
        public Vector3 EndPos;
        public float LineWidth;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Engine.LoadScene(sceneBuildIndex);
    }
}
