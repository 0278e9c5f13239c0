/*
 * Shows the State string as the sign's text; Apply writes it to the TextMeshPro and treats null as
 * empty. SetText stores new text in State. RequestEdit sends the player's GameIO to the SignEdit
 * screen, along with the current text and this sign.
 */
using UnityEngine;
using TMPro;

public class SignObj : ObjectBehaviour
{
    public TextMeshPro _textMesh;

    void Start()
    {
        Apply();
    }

    public override void OnStateChange()
    {
        Apply();
    }

    public void Apply()
    {
        _textMesh.text = State != null ? State : "";
    }
    public void SetText(string text)
    {
        State = text;
    }
    public void RequestEdit()
    {
        var playerObj = GameObject.Find("Player");
        if(playerObj != null)
        {
            var game = playerObj.GetComponent<GameIO>();
            // The screen change happens before SignText and Sign are filled in.
            game.Nav(GameState.SignEdit);
            game.SignText = State;
            game.Sign = this;
        }
    }
}
