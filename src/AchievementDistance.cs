/*
 * Achievement subclass that adds nothing to AchievementDaWindci; only its type differs.
 */
using UnityEngine;

public class AchievementDistance : AchievementDaWindci 
{
}
