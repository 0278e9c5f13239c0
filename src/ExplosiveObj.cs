/*
 * Arms a countdown explosive and carves a crater into the block world when it goes off. WakeUp
 * starts the countdown only if the network game grants explosives access, and plays a beep;
 * otherwise it posts a server-error chat message. Update counts Timer down and calls Explode(true)
 * once it drops below zero. Explode hides Body, shows Explosion, clears a sphere of blocks,
 * animates the blast, and sends the explosion over the network when asked. Every path ends in
 * ObjectMachine.DestroyObject, and Update also destroys the object 15 seconds after the explosion.
 */
using Forge;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExplosiveObj : MonoBehaviour
{
    public int Radius = 3;
    public float Timer = 3.0f;
    /// <summary>
    /// Set by WakeUp and cleared by Explode, so the countdown runs at most until the object
    /// explodes.
    /// </summary>
    private bool StartTimer = false;
    private bool Exploded = false;
    public GameObject Body, Explosion;
    public AudioClip BeepSound, ExplosionSound;
    private AudioSource Audio;
    ObjectBehaviour OB;
    /// <summary>
    /// Seconds since Explode ran; Update uses it to destroy the object after 15 seconds.
    /// </summary>
    float ExplosionTimer;

    GameIO GameIO;
    private void Start()
    {
        OB = GetComponent<ObjectBehaviour>();
        Audio = GetComponent<AudioSource>();

        // GameIO is taken from the object named "Player"; if none exists it stays null, and
        // Explode then skips the crater, the animation and the network message.
        var playerObj = GameObject.Find("Player");
        if (playerObj != null)
        {
            GameIO = playerObj.GetComponent<GameIO>();
        }
    }
    private void Update()
    {
        if (StartTimer)
        {
            Timer = Timer - Time.deltaTime;
            if (Timer < 0)
            {
                Explode(true);
                StartTimer = false;
            }
        }

        if (Exploded)
        {
            ExplosionTimer = ExplosionTimer + Time.deltaTime;
            if (ExplosionTimer > 15)
            {
                GameIO.ObjectMachine.DestroyObject(gameObject);
            }
        }
    }
    public void WakeUp()
    {
        if (GameIO.NetworkGame.GetExplosivesAccess(true))
        {
            StartTimer = true;
            if (Audio != null && BeepSound != null)
            {
                Audio.clip = BeepSound;
                Audio.Play();
            }
        }
        else
        {
            GameIO.Chat.Push(new ChatMessage("", "Взрывчатка запрещена на данной карте", ChatMessageType.ServerError));
        }
    }
    /// <summary>
    /// Update passes true, so a local detonation is reported through SendObjectExplosion; with
    /// false the same effect plays without sending anything.
    /// </summary>
    public void Explode(bool networkSync)
    {
        // Without both Body and Explosion nothing happens and Exploded stays false, so the
        // 15-second removal in Update never starts.
        if (Body != null && Explosion != null)
        {
            Exploded = true;
            StartTimer = false;
            Body.SetActive(false);
            Explosion.SetActive(true);

            if (GameIO != null)
            {
                if(OB != null)
                {
                    // The position is floored to the block that holds it, also on negative
                    // coordinates (-2.7 becomes -3).
                    GeoEngine.Offset3 center = new GeoEngine.Offset3(Mathf.FloorToInt(transform.position.x), Mathf.FloorToInt(transform.position.y), Mathf.FloorToInt(transform.position.z));
                    // Fills a solid sphere of the given Radius around the center with blocks whose
                    // ID is 0.
                    GameIO.World.Editor.SphereAround(center, Radius, new GeoEngine.Block() { ID = 0 }, GeoEngine.FillMethod.Solid);
                    // A coroutine can't start on an inactive object, so an inactive explosive is
                    // removed at once instead of being animated.
                    if (gameObject.activeInHierarchy)
                    {
                        StartCoroutine(ExplosionRoutine());
                        if(Audio != null && ExplosionSound != null)
                        {
                            Audio.clip = ExplosionSound;
                            Audio.Play();
                        }
                    }
                    else
                    {
                        // Immediately
                        GameIO.ObjectMachine.DestroyObject(gameObject);
                    }
                    if (networkSync)
                        GameIO.NetworkGame.SendObjectExplosion(OB.ID, transform.position);
                }
            }
        }
    }
    IEnumerator ExplosionRoutine()
    {
        float timer = 0;
        float duration = 2;
        while (timer < duration)
        {
            // The ratio follows half a sine wave over the two seconds: 0 at the start, 1 at timer
            // 1, back to 0 at 2. With Radius 3 the scale goes from 1.2 up to 7.2 and back down.
            float ratio = Mathf.Sin(timer * Mathf.PI / duration);
            float scale = Mathf.Lerp(1, (this.Radius * 2), ratio) * 1.2f;
            Explosion.transform.localScale = new Vector3(scale, scale, scale);
            timer += Time.deltaTime;
            // Waits one frame between steps, so Time.deltaTime advances the timer in real time.
            yield return new WaitForEndOfFrame();
        }
        GameIO.ObjectMachine.DestroyObject(gameObject);
        yield return null;
    }
}
