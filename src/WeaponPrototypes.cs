/*
 * Builds a new array of four weapon prototypes on each call, loading every prefab with
 * Resources.Load, which gives null for a path with no asset.
 */
using UnityEngine;

//Класс для инициализации оружия
public class WeaponPrototypes {
	public static WeaponPrototype[] Get () {
		return new WeaponPrototype[] {
			new WeaponPrototype () {
				// IDs run 1 to 4 in array order, so an ID maps to index ID minus one; all four
				// share one Position vector and the Prototypes.MissingTexture icon.
				ID = 1,
				Name = "Пистолет",
				Description = "",
				Icon = Prototypes.MissingTexture,
				Prefab = Resources.Load<GameObject> ("Weapons/Pistol"),
				Position = new Vector3 (0.28f, -0.08f, 0.4f)
			},
			new WeaponPrototype () {
				ID = 2,
				Name = "Автомат",
				Description = "",
				Icon = Prototypes.MissingTexture,
				Prefab = Resources.Load<GameObject> ("Weapons/AutomaticRifle"),
				Position = new Vector3 (0.28f, -0.08f, 0.4f)
			},
			new WeaponPrototype () {
				ID = 3,
				Name = "Пулемёт",
				Description = "",
				Icon = Prototypes.MissingTexture,
				Prefab = Resources.Load<GameObject> ("Weapons/RapidActionRifle"),
				Position = new Vector3 (0.28f, -0.08f, 0.4f)
			},
			new WeaponPrototype () {
				ID = 4,
				Name = "Снайперская винтовка",
				Description = "",
				Icon = Prototypes.MissingTexture,
				Prefab = Resources.Load<GameObject> ("Weapons/SniperRifle"),
				Position = new Vector3 (0.28f, -0.08f, 0.4f)
			}
		};
	}
}
