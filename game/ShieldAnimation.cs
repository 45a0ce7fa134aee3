using UnityEngine;

//Скрипт вращения эффекта блокирования с некоторой толикой неудачного сочетания красного и синего
public class ShieldAnimation : MonoBehaviour
{

    void Update()
    {
        // Spins the block effect about z at 20 degrees per second.
        transform.rotation = Quaternion.Euler(transform.eulerAngles.x, transform.eulerAngles.y, transform.eulerAngles.z + Time.deltaTime * 20f);
    }
}
