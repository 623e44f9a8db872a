using UnityEngine;

public class HealthDisplay : MonoBehaviour
{
    public Hurtbox health;
    TextMesh mesh;

    void Start()
    {
        mesh = GetComponent<TextMesh>();
    }

    // Update is called once per frame
    void Update()
    {
        // Reads health every frame; the Hurtbox must be assigned.
        mesh.text = health.health.ToString();
    }
}
