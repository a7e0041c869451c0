/*
 * Pushes a 2D rigidbody to the right with an impulse of size speed when it starts, on each
 * AddForce call, and on Restart after its velocity is zeroed. FixedUpdate moves the object back to
 * a fixed point once its x position passes 300.
 */
using UnityEngine;

public class ApplyForce : MonoBehaviour
{
    Rigidbody2D rigidbody2D;

    public float speed = 1;


    // Use this for initialization
    void Start ()
    {
        Application.targetFrameRate = 60;

        rigidbody2D = GetComponent<Rigidbody2D>();
        rigidbody2D.AddForce(Vector2.right * speed, ForceMode2D.Impulse);
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    void FixedUpdate()
    {
        if (transform.position.x > 300)
        {
            transform.position = new Vector3(0, -63, 0);
        }
    }

    public void AddForce()
    {
        rigidbody2D.AddForce(Vector2.right * speed, ForceMode2D.Impulse);
    }

    public void Restart()
    {
        // Zeroing the velocity first makes a restart begin from rest, so the result is one fresh
        // impulse rather than an impulse added to the old motion.
        rigidbody2D.velocity = Vector2.zero;
        rigidbody2D.AddForce(Vector2.right * speed, ForceMode2D.Impulse);
    }

   
}
