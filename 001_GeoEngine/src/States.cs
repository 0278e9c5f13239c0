using UnityEngine;

class States
{
}
