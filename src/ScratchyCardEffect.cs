using UnityEngine;

/// <summary>
/// The card that covers each floor. It keeps a mask texture over the map, shown by the card's
/// material; while drawing, the spot under the cursor is cleared each frame.
/// </summary>
public class ScratchyCardEffect : MonoBehaviour
{
    public bool drawing;

    [SerializeField] private int maskWidth = 384;
    [SerializeField] private int maskHeight = 216;
    /// <summary> 刮开半径（世界单位） </summary>
    [SerializeField] private float brushRadius = 60f;

    private Texture2D maskTexture;
    private Collider cardCollider;

    private void Awake()
    {
        cardCollider = GetComponent<Collider>();
        maskTexture = new Texture2D(maskWidth, maskHeight);
        GetComponent<Renderer>().material.SetTexture("_MaskTex", maskTexture);
        ResetCanvas();
    }

    private void Update()
    {
        if (!drawing)
        {
            return;
        }

        var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (!cardCollider.Raycast(ray, out var hit, float.MaxValue))
        {
            return;
        }

        // The hit point is mapped onto the mask over the card's bounds on X and Z.
        var bounds = cardCollider.bounds;
        int cx = (int)((hit.point.x - bounds.min.x) / bounds.size.x * maskWidth);
        int cy = (int)((hit.point.z - bounds.min.z) / bounds.size.z * maskHeight);
        int radius = (int)(brushRadius / bounds.size.x * maskWidth);
        for (int y = Mathf.Max(0, cy - radius); y <= Mathf.Min(maskHeight - 1, cy + radius); y++)
        {
            for (int x = Mathf.Max(0, cx - radius); x <= Mathf.Min(maskWidth - 1, cx + radius); x++)
            {
                if ((x - cx) * (x - cx) + (y - cy) * (y - cy) <= radius * radius)
                {
                    maskTexture.SetPixel(x, y, Color.clear);
                }
            }
        }
        maskTexture.Apply();
    }

    /// <summary>
    /// Covers the whole card again.
    /// </summary>
    public void ResetCanvas()
    {
        for (int y = 0; y < maskHeight; y++)
        {
            for (int x = 0; x < maskWidth; x++)
            {
                maskTexture.SetPixel(x, y, Color.white);
            }
        }
        maskTexture.Apply();
    }
}
