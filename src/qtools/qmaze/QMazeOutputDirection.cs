/*
 * Compass directions for a maze output, with None meaning no direction.
 */
using System;
using UnityEngine;

namespace qtools.qmaze
{
    [Serializable]
    public enum QMazeOutputDirection
    {
        N = 0,
        S = 1,
        W = 2,
        E = 3,
        None = 4
    };

}
