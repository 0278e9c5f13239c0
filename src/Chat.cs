/*
 * Keeps in-game chat messages newest first and draws them bottom-up in a 400-unit area near the
 * lower left of the screen. In compact mode only messages under two minutes old are shown;
 * extended mode adds a blurred background, a scroll view over all messages and an input field.
 * Sending pushes the message locally, sends it through GameIO's network game and collapses the
 * chat.
 */
using UnityEngine;
using System;
using Forge;
using System.Collections.Generic;

public class Chat
{
	string MessageText = "";
	/// <summary>
	/// Index 0 is the newest message, as Push inserts at the front.
	/// </summary>
	private readonly List<ChatMessage> Messages = new List<ChatMessage>();

	private bool _Extended;
	public bool Extended
	{
		get => _Extended;
		set
		{
			_Extended = value;
			// Setting Extended, even to the same value, flags Changed so the next Draw resets the
			// scroll.
			Changed = true;
		}
	}
	bool Changed;
	readonly GameIO GameIO;
	Vector2 ScrollPos;
	/// <summary>
	/// Total height of the messages measured in the last pass, used as the scroll content height
	/// and as the bottom line that rows are placed up from.
	/// </summary>
	float ScrollHeight;
	
	public Chat(GameIO GameIO)
	{
		this.GameIO = GameIO;
	}

	public void Draw(Action onClose = null)
	{
		// When the mode changes, the scroll resets to the bottom; a negative position is clamped
		// by the scroll view. The first pass after the change still has the other mode's height, so
		// the extended view is put at the bottom again once its pass has measured the content.
		bool reset = Changed;
		if (Changed)
		{
			ScrollPos = new Vector2(0, -ScrollHeight);
			Changed = false;
		}
		RefreshMessages();
		Rect area = new Rect(10, Screen.height - 500, 400, 400);
		Rect globalRect = new Rect(
			GUIUtility.GUIToScreenPoint(area.position), area.size);
		if (Extended)
		{
			FGUI.DrawBlur(area, 5);
			UI.Draw(area, UIResources.UIBackground);
		}

		GUI.BeginGroup(area);
		// The content is never shorter than the area, and compact mode always measures from the
		// area's full height so rows stay anchored to its bottom.
		if (ScrollHeight < area.height || !Extended)
		{
			ScrollHeight = area.height;
		}

		if (Extended)
		{
			ScrollPos = FGUI.ScrollView(new Rect(0, 0, area.width, area.height), ScrollPos, new Rect(0, 0, area.width, ScrollHeight), (Vector2 pos) =>
			{
				float height = 0;
				foreach (var message in Messages)
				{
					if (message.Hidden && !Extended)
					{
						continue;
					}
					var msgText = message.ToString();
					var color = GetColor(message);
					height += FGUI.CalcHeight(GUI.skin.label, msgText, area.width);
					// Rows stack upward from the bottom: with ScrollHeight 400 and two 20-unit
					// messages, the newest lands at y = 380 and the next at 360.
					var msgRect = new Rect(0, ScrollHeight - height, area.width, 20);

					// Rows outside the on-screen area are not drawn but still count toward the
					// height.
					if (!FGUI.ContainsRect(globalRect, msgRect))
					{
						continue;
					}

					FGUI.LabelOutline(msgRect, msgText, Color.black);
					FGUI.Label(msgRect, msgText, color);
				}
				// The measured total becomes the content height for the next pass.
				ScrollHeight = height;
			});
			if (reset)
			{
				ScrollPos = new Vector2(0, -ScrollHeight);
			}
		}
		else
		{
			(new Action<Vector2>((Vector2 pos) =>
			{
				float height = 0;
				foreach (var message in Messages)
				{
					// In compact mode, messages hidden by RefreshMessages are skipped.
					if (message.Hidden && !Extended)
					{
						continue;
					}
					var msgText = message.ToString();
					var color = GetColor(message);
					height += FGUI.CalcHeight(GUI.skin.label, msgText, area.width);
					var msgRect = new Rect(0, ScrollHeight - height, area.width, 20);

					if (!FGUI.ContainsRect(globalRect, msgRect))
					{
						continue;
					}

					FGUI.LabelOutline(msgRect, msgText, Color.black);
					FGUI.Label(msgRect, msgText, color);
				}
				ScrollHeight = height;
			}))(Vector2.zero);
		}
		GUI.EndGroup();
		
		if (Extended)
		{
			// The Enter press is read before the text field is drawn, since a focused field can
			// take the key event.
			bool enterKeyPressed = Event.current != null && Event.current.type == EventType.KeyDown && Event.current.keyCode == KeyCode.Return;
			UI.Draw(new Rect(area.x, area.y + area.height, area.width, 40), UIResources.White);
			GUI.SetNextControlName("ChatField");
			MessageText = GUI.TextField(new Rect(area.x, area.y + area.height, area.width - 40, 40), MessageText, 500);
			if (GUI.Button(new Rect(area.x + area.width - 40, area.y + area.height, 40, 40), UIResources.RightDark.Get(), "SlimButton") || enterKeyPressed)
			{
				// Empty text sends nothing, but the chat still collapses and onClose still runs.
				if (MessageText != "")
				{
					this.Push(new ChatMessage(Global.User.Nickname, MessageText));
					this.GameIO.NetworkGame.SendChatMessage(MessageText);
					MessageText = "";
				}
				GUI.FocusControl("");
				Extended = false;
				if (onClose != null)
				{
					onClose();
				}
			}

			// While extended, focus is forced back to the input field on every pass.
			if (GUI.GetNameOfFocusedControl() != "ChatField")
			{
				GUI.FocusControl("ChatField");
			}
		}
	}

	public void Push(ChatMessage message)
	{
		Messages.Insert(0, message);
	}

	public void RefreshMessages()
	{
		foreach (var message in Messages)
		{
			// Messages older than 120 seconds of real time are hidden once and stay hidden.
			if (Time.realtimeSinceStartup - message.Created > 120 && !message.Hidden)
			{
				message.Hidden = true;
			}
		}
	}

	public Color GetColor(ChatMessage message)
	{
		// Plain, warning and error types map to white, yellow and red for both user and server
		// messages; any other type is white.
		switch (message.Type)
		{
			case ChatMessageType.User:
			case ChatMessageType.Server:
				return Color.white;
			case ChatMessageType.UserWarning:
			case ChatMessageType.ServerWarning:
				return Color.yellow;
			case ChatMessageType.UserError:
			case ChatMessageType.ServerError:
				return Color.red;
			default:
				return Color.white;
		}
	}
}

public class ChatMessage
{
	public string Author;
	public string Text;
	public ChatMessageType Type;
	public float Created;
	public bool Hidden;

	public ChatMessage(string text, ChatMessageType type = ChatMessageType.User)
	{
		Author = "";
		Text = text;
		Type = type;
		// Created uses real time since startup, the same clock RefreshMessages compares against.
		Created = Time.realtimeSinceStartup;
		Hidden = false;
	}

	public ChatMessage(string author, string text, ChatMessageType type = ChatMessageType.User) : this(text, type)
	{
		Author = author;
	}

	public override string ToString()
	{
		// User types are prefixed with the author, server types show the text alone, and any other
		// type gives an empty string.
		switch (Type)
		{
			case ChatMessageType.User:
				return string.Format("{0}: {1}", Author, Text);
			case ChatMessageType.UserWarning:
			case ChatMessageType.UserError:
				return string.Format("{0}: {1}", Author, Text);
			case ChatMessageType.Server:
			case ChatMessageType.ServerError:
			case ChatMessageType.ServerWarning:
				return Text;
			default:
				return string.Empty;
		}
	}
}
