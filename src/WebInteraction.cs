/*
 * Coroutine host for Web whose methods forward incoming string calls to other systems.
 */
using UnityEngine;

public class WebInteraction : MonoBehaviour
{
	public void SetClientData(string data)
	{
		Secure.SetClientData(data);
	}

	public void SetMoney()
	{
		Bank.UpdateMoney();
	}

	public void ApplySubscription()
	{
		VKSubscriptions.ApplySubscription();
	}

	public void ExecuteCommand(string command)
	{
		// A command such as map_42 sets the requested map ID to 42; any other target, or a
		// non-integer argument, is ignored.
		string[] args = command.Split(new[] { '_' });
		if(args.Length >= 2)
		{
			string target = args[0];
			string argument = args[1];
			if(target == "map")
			{
				int mapID = 0;
				if(int.TryParse(argument, out mapID))
				{
					Global.RequestedMapID = mapID;
				}
			}
		}
	}
}
