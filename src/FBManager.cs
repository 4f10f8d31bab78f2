/*
 * Sends the current level, GameSetting.Num_Levels, as a "score" form field in a POST to the Graph
 * API's /me/scores, then logs either that level or the returned error.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

namespace GS
{
    public class FBManager : MonoBehaviour
    {
        // Posts the level reached as the player's score.
        public void PostScore()
        {
            var scoreData = new Dictionary<string, string> { { "score", GameSetting.Num_Levels.ToString() } };
            FB.API("/me/scores", HttpMethod.POST, result =>
            {
                if (string.IsNullOrEmpty(result.Error))
                    Debug.Log("PostScore: " + GameSetting.Num_Levels);
                else
                    Debug.Log("PostScore FAIL: " + result.Error);
            }, scoreData);
        }
    }
}
