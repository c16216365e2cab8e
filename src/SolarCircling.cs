/*
 * Moves this object in a horizontal circle around Target at its starting height and distance, one
 * lap per MinutesPerRevolution minutes, turning to face Target every frame.
 */
using UnityEngine;

public class SolarCircling : MonoBehaviour {

    [SerializeField]
    private GameObject Target;

    [SerializeField]
    private float MinutesPerRevolution = 1f;

    private float startTime;
    private Vector2 center;
    private float radius;
    private float height;

    void Start() {
        startTime = Time.time;
        height = transform.position.y;
        radius = Vector2.Distance(
                    new Vector2(transform.position.x, transform.position.z),
                    new Vector2(Target.transform.position.x, Target.transform.position.z)
        );
        center = new Vector2(Target.transform.position.x, Target.transform.position.z);
    }

    void Update() {
        MoveSun();
    }

    private void MoveSun() {
        var duration = MinutesPerRevolution * 60;
        // Elapsed time wraps each lap; with 1 minute per lap, 15 seconds gives a quarter turn,
        // π/2. Angle 0 lies along +x from the center, whatever the start position.
        // MinutesPerRevolution must be positive.
        var angle = ((Time.time - startTime) % duration) / duration * Mathf.PI * 2;
        transform.position = new Vector3(
            center.x + radius * Mathf.Cos(angle),
            height,
            center.y + radius * Mathf.Sin(angle)
        );
        transform.LookAt(Target.transform);
    }
}
