/*
 * Pickup that, when the Player-tagged object enters its trigger, restores health or mana by
 * restorePoints through the hero singleton.
 */
using UnityEngine;

public class Potion : MonoBehaviour
{
    public PotionType potionType;

    public float restorePoints = 50f;

    void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player")) { return; }

        // Types other than HEALTH or MANA only play the sound and disappear.
        audio.Play();

        switch (potionType)
        {
            case PotionType.HEALTH:
                {
                    HeroController.Instance.RestoreHealth(restorePoints);
                    break;
                }

            case PotionType.MANA:
                {
                    HeroController.Instance.RestoreMana(restorePoints);
                    break;
                }
        }

        //Отключаем коллайдер
        collider.enabled = false;

        //Отключаем все рендереры предмета
        foreach (var rend in GetComponentsInChildren<Renderer>())
        {
            rend.enabled = false;
        }

        //Уничтожаем объект
        Destroy(gameObject, 1.8f);
    }
}
