/*
 * Spawns a 2D dust sprite that flies off in a random direction pulled halfway toward a given
 * normal, then removes itself after three seconds.
 */
using UnityEngine;

public class DustParticle : MonoBehaviour
{
    public Sprite[] sprites;
    SpriteRenderer spriteRenderer;
    Rigidbody2D rb;
    Vector3 spawnNormal;

    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        rb = GetComponent<Rigidbody2D>();
    }

    public void Initialize(Vector3 normal)
    {
        // Must be called before Start runs. Otherwise the normal is zero and the random direction
        // is only halved in length.
        spawnNormal = normal;
    }

    private void Start()
    {
        int randomIndex = Random.Range(0, sprites.Length);
        spriteRenderer.sprite = sprites[randomIndex];

        float randomDegree = Random.Range(0f, 2 * Mathf.PI);
        Vector2 spawnDirection = new Vector2(Mathf.Cos(randomDegree), Mathf.Sin(randomDegree));

        // Only X and Y of the normal are used. Example: a random direction of (1, 0) and a normal
        // of (0, 1) give (0.5, 0.5).
        spawnDirection = Vector2.Lerp(spawnDirection, spawnNormal, 0.5f);

        float randomForce = Random.Range(0.5f, 1.5f);
        rb.AddForce(spawnDirection * randomForce, ForceMode2D.Impulse);

        Invoke(nameof(DestroyParticle), 3f);
    }

    private void DestroyParticle()
    {
        Destroy(gameObject);
    }
}
