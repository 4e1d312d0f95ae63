/*
 * Image target that brings up an animal model while its card is tracked. Found and lost events are
 * gated on registration unless the target's name is in the config's Pass list, and an unregistered
 * found event opens the register panel instead. The model prefab is queued in Start, instantiated
 * under the target in InitModel and copied into the center view. When the card is lost, the target
 * hides and that center copy is shown in its place.
 */
using UnityEngine;

namespace EasyAR
{
    public class EasyImageTargetBehaviour : ImageTargetBehaviour, ITargetEventHandler
    {
        void ITargetEventHandler.OnTargetFound(Target target)
        {
            if (!GameBulletinBoard.GameRegister.IsArZooRegister()
                && !AnimatorConfig.Instance.IsAnimalNotNeedRegister(this.Name))
            {
                GameBulletinBoard.ARUIManager.OnRegisterShow();
                return;
            }
            ShowObjects(this.transform);
            // A request for a name that has already loaded is dropped, so only the first
            // completion instantiates the model.
            GameBulletinBoard.GameManager.LoadAsyncModel(Name, InitModel);
            // touchObject stays null until InitModel has run; if loading finishes later, InitModel
            // plays the show effect itself.
            if (touchObject != null)
            {
                MSGShowTheModelWithEffect();
            }
        }
        void ITargetEventHandler.OnTargetLost(Target target)
        {
            if (!GameBulletinBoard.GameRegister.IsArZooRegister()
                && !AnimatorConfig.Instance.IsAnimalNotNeedRegister(this.Name))
            {
                return;
            }
            HideObjects(this.transform);
            if (touchObject != null)
            {
                // Fades out the focus overlay and shows the center copy, so the animal stays
                // visible after the card leaves view.
                GameBulletinBoard.ARUIManager.FocusGetEffect();
                GameBulletinBoard.CameraCenter.ShowTheModel(Name);
            }
        }
        void ITargetEventHandler.OnTargetLoad(Target target, bool status)
        {
        }
        void ITargetEventHandler.OnTargetUnload(Target target, bool status)
        {
        }

        protected override void Start()
        {
            base.Start();
            GameBulletinBoard.GameManager.LoadAsyncModel(Name, InitModel);
            // The target starts inactive until it is first found.
            HideObjects(this.transform);
        }

        ObjectTouchHandle touchObject = null;
        void HideObjects(Transform trans)
        {
            gameObject.SetActive(false);
        }

        void ShowObjects(Transform trans)
        {
            gameObject.SetActive(true);
        }

        void MSGShowTheModelWithEffect()
        {
            GameBulletinBoard.CameraCenter.HideAllModel();
            touchObject.ResetInitData();
            GameBulletinBoard.ARUIManager.FocusGetEffect();
            GameManager.PlaySoundEffect("game_card_show");
            GameManager.OnEffectWhenAnimalShow(transform.position);
        }

        void InitModel(GameObject e)
        {
            GameObject model = GameObject.Instantiate(e) as GameObject;
            model.transform.parent = transform;
            model.transform.localPosition = Vector3.zero;
            model.name = Name;
            // The target's first child is treated as the model.
            GameObject go = transform.GetChild(0).gameObject;
            GameBulletinBoard.GameManager.LoadIntoCameraCenter(Name, go);
            touchObject = go.AddComponent<ObjectTouchHandle>();
            // The effect plays only if the target is currently found.
            if (gameObject.activeSelf)
            {
                MSGShowTheModelWithEffect();
            }
        }
    }
}
