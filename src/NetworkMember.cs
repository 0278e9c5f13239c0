/*
 * Drives one player's avatar from network updates. MoveTo starts an interpolation that Update
 * plays out over the given duration, and SetAnimation and SetFlashLight pass on state shown by the
 * controller and the light. OnGUI draws a nickname label from the player's card, rereading it
 * every 60th frame and using a nickname-only card until one can be read.
 */
using System;
using UnityEngine;

using Photon;
using Photon.Pun;
using Photon.Realtime;
using ExitGames.Client.Photon;

using Action = System.Action;

// Основной класс информации игрока
public class NetworkMember : MonoBehaviour
{
    public GameObject ThirdPerson;
    public Light FlashLight;

    public Player Player { get; set; }

    /// <summary>
    /// Time since the last MoveTo; Update compares it with Duration.
    /// </summary>
    private float MoveTimer;

    private float Duration;

    private Vector3 StartPos;

    private Vector3 TargetPos;

    private float StartRot;

    private float TargetRot;

    private ThirdPersonController Controller;
    /// <summary>
    /// Set by SetFlashLight and copied onto the light each frame in Update.
    /// </summary>
    private bool FlashLightEnabled;
    private CardEntity Card;
    private CardEntity FakeCard;

    void Start()
    {
        Controller = ThirdPerson.GetComponent<ThirdPersonController>();
    }

    void Update()
    {
        MoveTimer += Time.deltaTime;

        // The frame that passes the duration still runs, and Lerp clamps it onto the target.
        if (MoveTimer - Time.deltaTime < Duration)
        {
            // The interpolation factor is MoveTimer / Duration. Example: with Duration 0.2 and 0.1
            // s elapsed, the factor is 0.5, halfway between the start and target. Before any
            // MoveTo, Duration is 0, so the check fails and the transform is left alone.
            transform.position = Vector3.Lerp(StartPos, TargetPos, MoveTimer / Duration);
            transform.rotation = Quaternion.Lerp(
                Quaternion.Euler(0, StartRot, 0),
                Quaternion.Euler(0, TargetRot, 0),
                MoveTimer / Duration
            );
        }

        if (FlashLight != null) FlashLight.enabled = FlashLightEnabled;
    }

    void OnGUI()
    {
        if (Player != null)
        {
            // Rereads the card when it is missing or on every 60th frame, so property changes
            // appear within about 60 frames; its nickname is always replaced with the Photon
            // nickname.
            if (Card == null || Time.frameCount % 60 == 0)
            {
                Card = NetworkGame.GetPlayerCard(Player);
                if (Card != null)
                    Card.nickname = Player.NickName;
            }
            if (FakeCard == null)
            {
                // Fallback label holding only the nickname, used while the player has no readable
                // card.
                FakeCard = new CardEntity { nickname = Player.NickName };
            }
            NicknameUI.Push(transform.position + Vector3.up, Card ?? FakeCard);
        }
    }

    // Переместиться в определенную позицию
    public void MoveTo(Vector3 target, float rotY, float duration)
    {
        // Restarts from the current transform, so a new target set mid-move continues from where
        // the avatar is.
        MoveTimer = 0;
        Duration = duration;
        StartPos = transform.position;
        TargetPos = target;
        StartRot = transform.rotation.eulerAngles.y;
        TargetRot = rotY;
    }

    // Установить анимацию игрока
    public void SetAnimation(int id)
    {
        if (Controller != null) Controller.CharacterState = GetCharacterState(id);
    }

    // Установить состояние фонарика
    public void SetFlashLight(bool state)
    {
        FlashLightEnabled = state;
    }

    /// <summary>
    /// IDs 0 to 3 map to idle, walking, running and jumping; any other ID falls back to Idle.
    /// </summary>
    private CharacterState GetCharacterState(int id)
    {
        if (id == 0) return CharacterState.Idle;
        if (id == 1) return CharacterState.Walking;
        if (id == 2) return CharacterState.Running;
        if (id == 3) return CharacterState.Jumping;
        return CharacterState.Idle;
    }
}
