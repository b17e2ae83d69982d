/*
 * Serializable modification kinds: none, hint, coin and EXP.
 */
using System;

[Serializable]
public enum  Modification 
{
    None,
    Hint,
    Coin,
    EXP
}
