/*
 * Turns a furniture object into a proximity trigger. It adds or reuses a trigger BoxCollider sized
 * to cover all child renderers plus padding, and a kinematic Rigidbody without gravity. It then
 * reports the player entering or leaving that box to a FurnitureSystem. Setup runs in both Awake
 * and Reset, so it applies at runtime and when the component is added or reset in the editor.
 */
using UnityEngine;

public class FurnitureProximityInteract : MonoBehaviour
{
    public FurnitureSystem system;

    public string playerTag = "Player";

    /// <summary>
    /// Added to the fitted box on each axis after fitting; absolute values are used, so negative
    /// entries still enlarge it.
    /// </summary>
    public Vector3 triggerPadding = new Vector3(0.3f, 0.2f, 0.3f);

    public bool debugLogs = true;

    private BoxCollider triggerCollider;
    private Rigidbody rb;

    void Awake()
    {
        EnsureTriggerCollider();
        // Unity sends trigger messages only when one of the two colliders has a Rigidbody; making
        // it kinematic keeps physics from moving the furniture.
        EnsureRigidbody();
        if (debugLogs) Debug.Log($"[FurnitureProximityInteract] Awake on '{name}'. HasTrigger={triggerCollider != null} HasRigidbody={rb != null} PlayerTag='{playerTag}'", this);
    }

    void Reset()
    {
        EnsureTriggerCollider();
        EnsureRigidbody();
    }

    void EnsureTriggerCollider()
    {
        triggerCollider = GetComponent<BoxCollider>();
        if (triggerCollider == null)
            triggerCollider = gameObject.AddComponent<BoxCollider>();

        triggerCollider.isTrigger = true;

        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        // Without renderers, the box keeps its current center and size.
        if (renderers == null || renderers.Length == 0)
            return;

        Bounds combined = renderers[0].bounds;
        for (int i = 1; i < renderers.Length; i++)
            combined.Encapsulate(renderers[i].bounds);

        Vector3 localCenter = transform.InverseTransformPoint(combined.center);
        // World bounds are converted into the object's local space one world axis at a time, and the
        // absolute parts are summed, so a rotation widens the box instead of letting the axes cancel.
        Vector3 sizeX = transform.InverseTransformVector(new Vector3(combined.size.x, 0f, 0f));
        Vector3 sizeY = transform.InverseTransformVector(new Vector3(0f, combined.size.y, 0f));
        Vector3 sizeZ = transform.InverseTransformVector(new Vector3(0f, 0f, combined.size.z));
        Vector3 localSize = new Vector3(
            Mathf.Abs(sizeX.x) + Mathf.Abs(sizeY.x) + Mathf.Abs(sizeZ.x),
            Mathf.Abs(sizeX.y) + Mathf.Abs(sizeY.y) + Mathf.Abs(sizeZ.y),
            Mathf.Abs(sizeX.z) + Mathf.Abs(sizeY.z) + Mathf.Abs(sizeZ.z));
        // For example, a fitted local size of (1, 2, 1) with the default padding becomes (1.3,
        // 2.2, 1.3).
        localSize += new Vector3(Mathf.Abs(triggerPadding.x), Mathf.Abs(triggerPadding.y), Mathf.Abs(triggerPadding.z));

        triggerCollider.center = localCenter;
        triggerCollider.size = localSize;
    }

    void EnsureRigidbody()
    {
        rb = GetComponent<Rigidbody>();
        if (rb == null)
            rb = gameObject.AddComponent<Rigidbody>();

        rb.isKinematic = true;
        rb.useGravity = false;
    }

    void OnTriggerEnter(Collider other)
    {
        // If no system was assigned, it falls back to FurnitureSystem.Instance on each event; with
        // neither, the event is dropped.
        if (system == null)
            system = FurnitureSystem.Instance;
        if (system == null)
            return;

        if (debugLogs) Debug.Log($"[FurnitureProximityInteract] OnTriggerEnter '{name}' with '{other.name}' tag='{other.tag}'", this);
        // The log comes before the tag check, so every collider that enters is logged, not just
        // the player.
        if (!other.CompareTag(playerTag)) return;
        system.OnFurnitureProximityEnter(gameObject);
    }

    void OnTriggerExit(Collider other)
    {
        if (system == null)
            system = FurnitureSystem.Instance;
        if (system == null)
            return;

        if (debugLogs) Debug.Log($"[FurnitureProximityInteract] OnTriggerExit '{name}' with '{other.name}' tag='{other.tag}'", this);
        if (!other.CompareTag(playerTag)) return;
        system.OnFurnitureProximityExit(gameObject);
    }
}
