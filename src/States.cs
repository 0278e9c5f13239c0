/*
 * Declares an empty class with no members, fields or behavior.
 */
using UnityEngine;

class States
{
}
