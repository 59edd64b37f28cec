/*
 * Serializable record of friend icon URLs and a gold count starting at zero.
 */
using System;
using UniversalLib;

namespace UniversalLib
{

    [Serializable]
    public class FriendAwards
    {
        public string[] LastFriendIconsUrls;

        public int GoldReceived = 0;
    }
}
