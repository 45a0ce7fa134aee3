/*
 * An enemy that never guards: a block roll becomes an attack, with battleAction set to ATTACK to
 * match.
 */
using System.Collections;
using UnityEngine;

public class DarkKnightController : EnemyController {

    protected override IEnumerator Block()
    {
        battleAction = BattleAction.ATTACK;
        return Attack();
    }
}
