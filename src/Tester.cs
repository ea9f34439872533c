/*
 * Each frame, advances a ratio over time and writes the ratio times world size, plus a state flag,
 * into every shared material on the attached renderer.
 */
using UnityEngine;

public class Tester : MonoBehaviour
{
    public float worldSize = 100f;
    public float swapRatio = 1f;
    public bool mode = false;

    public float debugSpeed = 1f;

    public void UpdateRatio()
    {
        float dist = worldSize * swapRatio;

        Material[] materials = GetComponent<Renderer>().sharedMaterials;
        foreach (var material in materials)
        {
            material.SetFloat("Singularity_Distance", dist);
            material.SetInt("Current_State", mode ? 1 : 0);
        }
    }

    private void Update()
    {
        swapRatio += Time.deltaTime * debugSpeed;
        if (swapRatio >= 1)
        {
            // Wraps back below one and flips mode: 0.98 plus 0.05 becomes 0.03 with the state
            // toggled.
            swapRatio -= 1;
            mode = !mode;
        }

        UpdateRatio();
    }
}
