/*
 * Plain holder for a tile's grid X/Y and a deletion flag.
 */
using System.Security.Cryptography;
using UnityEngine;





namespace TelroDor
{
    public class MapTile
    {
        public int X;
        public int Y;
        public bool WillDelete;

    }
}
