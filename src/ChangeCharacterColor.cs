using UnityEngine;

/// <summary>
/// Paints a character in one of its team's kits: 0 the first kit, 1 the second, 2 and 3 the
/// alternatives with shirt and pants colours swapped.
/// </summary>
public class ChangeCharacterColor : MonoBehaviour
{
	public GameEngineAnimatedCharacter character;
	public TeamDefinition teamDefinition;
	public int colorIndex;

	/// <summary>
	/// Chooses the kit as Stick.role does; an index outside 0 to 3 paints every part black.
	/// </summary>
	public void SetColor(int index)
	{
		colorIndex = index;

		Color pants = Color.black, shirt = Color.black, socks = Color.black;
		if (index == 0)
		{
			pants = teamDefinition.colPants1;
			shirt = teamDefinition.colShirt1;
			socks = teamDefinition.colSocks1;
		}
		else if (index == 1)
		{
			pants = teamDefinition.colPants2;
			shirt = teamDefinition.colShirt2;
			socks = teamDefinition.colSocks2;
		}
		else if (index == 2)
		{
			teamDefinition.CalcAlternativeColor1(ref pants, ref shirt, ref socks);
		}
		else if (index == 3)
		{
			teamDefinition.CalcAlternativeColor2(ref pants, ref shirt, ref socks);
		}

		SetColor(character, pants, shirt, socks, false);
	}

	/// <summary>
	/// Colours the character's materials by name: those named with "Pants", "Shirt" or "Socks". A
	/// goalkeeper keeps its own shirt.
	/// </summary>
	public static void SetColor(GameEngineAnimatedCharacter character, Color pants, Color shirt, Color socks, bool goalkeeper)
	{
		foreach (Material material in character.meshRenderer.materials)
		{
			if (material.name.Contains("Pants"))
			{
				material.color = pants;
			}
			else if (material.name.Contains("Shirt"))
			{
				if (!goalkeeper)
				{
					material.color = shirt;
				}
			}
			else if (material.name.Contains("Socks"))
			{
				material.color = socks;
			}
		}
	}
}
