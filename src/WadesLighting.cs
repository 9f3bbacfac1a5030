using UnityEngine;

/// <summary>
/// Sends the two light colours and the t blend value to global shader properties once, at Start.
/// Later changes to these fields are not sent.
/// </summary>
public class WadesLighting : MonoBehaviour
{
    [Range(0f, 1f)]
    public float t;

    public Color a = new Color(1f, 1f, 1f, 1f), b = new Color(.5f, 0.33f, .5f, 1f);

    void Start()
    {
        Shader.SetGlobalVector("LightA", a);
        Shader.SetGlobalVector("LightB", b);
        Shader.SetGlobalFloat("LightTime", t);
    }
}
