/*
 * Drives the sign-in, sign-up and VK login screens as a state machine: each IMGUI pass calls Draw,
 * which renders the panel matching State. Form buttons switch to Loading and hand the credentials
 * to APIMethods, whose error callback moves to Error and stores in ErrorBack the panel to return
 * to. LoginWithVK picks a random session number, opens the VK auth page for it and starts
 * WaitSession, which asks LoginWithSession about that session after a one-second wait and repeats
 * from its callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Security.Cryptography;

public class Authorization
{
	/// <summary>
	/// Login and Password are shared by the sign-in and sign-up forms, so text typed in one stays
	/// when switching to the other.
	/// </summary>
	string Login = "";
	string Password = "";
	string PasswordConfirm = "";
	string ErrorText = "";

	public AuthorizationState State;	
	Action ErrorBack;

	/// <summary>
	/// WaitSession reads this static on every poll, so a later LoginWithVK call changes the session
	/// being polled.
	/// </summary>
	public static int Session = 0;
	public static bool Enabled = false;

	public static string VKAuthURL
	{
		get
		{
			// The {0} placeholder is filled with Session by string.Format in LoginWithVK.
			return Global.BuildSettings.GetHost() + "/buildercraft/server/vk_auth.php?session={0}";
		}
	}

	public void Draw()
	{		
		// The state checks are separate ifs, not else-ifs, so a button that changes State can let
		// a later block draw in the same pass.
		if (State == AuthorizationState.SignIn)
		{			
			UI.BeginWindow(300, 230, "Вход");

			GUI.Label(UI.Rect(0, 0, UI.WindowWidth, 30), "Ник", "CenteredText");
			Login = GUI.TextField(UI.Rect(0, 30, UI.WindowWidth, 30), Login, 50, "FormTextField");

			GUI.Label(UI.Rect(0, 60, UI.WindowWidth, 30), "Пароль", "CenteredText");
			Password = GUI.PasswordField(UI.Rect(0, 90, UI.WindowWidth, 30), Password, '•', 50, "FormTextField");
			
			if (GUI.Button(UI.Rect(UI.WindowWidth / 4, 135, UI.WindowWidth / 2, 40), "Войти"))
			{
				if (Login != "" && Password != "")
				{
					State = AuthorizationState.Loading;
					APIMethods.SignIn(Login, Password, (string e) =>
					{
					    ErrorText = e;
					    State = AuthorizationState.Error;
					    ErrorBack = delegate { State = AuthorizationState.SignIn; };
					});
				}
			}
			
			UI.EndWindow();
			
			UI.BlueButtons();
			if (GUI.Button(new Rect(Screen.width - 450, Screen.height - 50, 250, 40), "Войти через ВКонтакте"))
			{
				LoginWithVK();
			}
			UI.Draw(new Rect(Screen.width - 440, Screen.height - 45, 30, 30), UIResources.VKLogoTransparent);
			UI.DefaultButtons();

			UI.RedButtons();
			if (GUI.Button(new Rect(Screen.width - 190, Screen.height - 50, 180, 40), "Регистрация"))
			{
				State = AuthorizationState.SignUp;
			}
			UI.DefaultButtons();
		}

		if (State == AuthorizationState.SignUp)
		{
			UI.BeginWindow(300, 295, "Регистрация");

			GUI.Label(UI.Rect(0, 0, UI.WindowWidth, 30), "Придумайте ник", "CenteredText");
			Login = GUI.TextField(UI.Rect(0, 30, UI.WindowWidth, 30), Login, 50, "FormTextField");

			GUI.Label(UI.Rect(0, 60, UI.WindowWidth, 30), "Пароль", "CenteredText");
			Password = GUI.PasswordField(UI.Rect(0, 90, UI.WindowWidth, 30), Password, '•', 50, "FormTextField");

			GUI.Label(UI.Rect(0, 120, UI.WindowWidth, 30), "Пароль еще раз", "CenteredText");
			PasswordConfirm = GUI.PasswordField(UI.Rect(0, 150, UI.WindowWidth, 30), PasswordConfirm, '•', 50, "FormTextField");

			// Create stays disabled until both password fields match; GUI.enabled is reset
			// afterwards so later controls are not greyed out.
			GUI.enabled = Password == PasswordConfirm;
			if (GUI.Button(UI.Rect(UI.WindowWidth / 4, 195, UI.WindowWidth / 2, 40), "Создать"))
			{
				if (Login != "" && Password != "")
				{
					State = AuthorizationState.Loading;
					APIMethods.SignUp(Login, Password, (string e) =>
					{
					    ErrorText = e;
					    State = AuthorizationState.Error;
					    ErrorBack = delegate { State = AuthorizationState.SignUp; };
					});
				}
			}
			GUI.enabled = true;

			UI.EndWindow();
			
			UI.BlueButtons();
			if (GUI.Button(new Rect(Screen.width - 450, Screen.height - 50, 250, 40), "Войти через ВКонтакте"))
			{
				LoginWithVK();
			}
			UI.Draw(new Rect(Screen.width - 440, Screen.height - 45, 30, 30), UIResources.VKLogoTransparent);
			UI.DefaultButtons();

			UI.RedButtons();
			if (GUI.Button(new Rect(Screen.width - 190, Screen.height - 50, 180, 40), "Войти"))
			{
				State = AuthorizationState.SignIn;
			}
			UI.DefaultButtons();
		}

		if (State == AuthorizationState.Error)
		{
			// ErrorBack is also handed to the window itself, and the Back button calls it only
			// when it is set.
			UI.BeginWindow(400, 170, "Ошибка", ErrorBack);
			
			GUI.Label(UI.Rect(0, 0, UI.WindowWidth, UI.WindowHeight - 40), ErrorText, "CenteredText");
			if (GUI.Button(UI.Rect(UI.WindowWidth / 2 - 50, UI.WindowHeight - 40, 100, 40), "Назад") && ErrorBack != null)
			{
				ErrorBack();
			}
			
			UI.EndWindow();
		}

		if (State == AuthorizationState.Loading)
		{
			UI.Preloader(new Rect(Screen.width / 2 - 30, Screen.height / 2 - 30, 60, 60), UIResources.Preloader, Time.realtimeSinceStartup);
		}

		if (State == AuthorizationState.SessionWaiting)
		{
			UI.Preloader(new Rect(Screen.width / 2 - 30, Screen.height / 2 - 30, 60, 60), UIResources.Preloader, Time.realtimeSinceStartup);
			GUI.Label(new Rect(Screen.width / 2 - 100, Screen.height / 2 + 30, 200, 80), "Ожидание авторизации...", "WhiteMiddleText");
		}
	}

	public void LoginWithVK()
	{
		State = AuthorizationState.SessionWaiting;
		byte[] sessionBytes = new byte[4];
		using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
		{
			rng.GetBytes(sessionBytes);
		}
		// Maps the four random bytes into 1..int.MaxValue-1: the remainder is 0..int.MaxValue-2
		// and 1 is added, so 0 never occurs; e.g. a raw value of 2147483646 gives remainder 0 and
		// Session 1.
		Session = (int)(BitConverter.ToUInt32(sessionBytes, 0) % (uint)(int.MaxValue - 1)) + 1;

		string url = string.Format(VKAuthURL, Session);
		// In a web build the page is opened through JavaScript window.open instead of
		// Application.OpenURL.
		if (!Platform.isWeb())
		{
			Application.OpenURL(url);
		}
		else 
		{
			Application.ExternalEval(string.Format("window.open(\"{0}\")", url));
		}

		// Polling starts only when a Web.Interaction host exists to run the coroutine.
		if (Web.Interaction != null)
		{
			Web.Interaction.StartCoroutine(WaitSession());
		}
	}

	IEnumerator WaitSession()
	{
		yield return new WaitForSeconds(1.0f);
		// Each callback from LoginWithSession schedules another poll one second later, so polling
		// continues for as long as callbacks keep arriving.
		APIMethods.LoginWithSession(Session, (System.String msg) =>
		{
			if (Web.Interaction != null)
			{
				Web.Interaction.StartCoroutine(WaitSession());
			}
		});
	}

}
