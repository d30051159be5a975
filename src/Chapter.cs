/*
 * Asset holding the ordered level prefabs that GameManager indexes into.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Chapter", menuName = "Chapter")]
public class Chapter : ScriptableObject
{
    [SerializeField] private Level[] levels;

    public Level[] Levels => levels;
}
