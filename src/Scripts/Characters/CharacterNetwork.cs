/*
 * Declares an empty MonoBehaviour in MELNEDOR.PUN with no members.
 */
using UnityEngine;

namespace MELNEDOR.PUN
{
	public class CharacterNetwork : MonoBehaviour
	{
	}
}
