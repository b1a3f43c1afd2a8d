/*
 * Locks card dragging at start, then on a timer taken from the game mechanics settings makes
 * in-board cards draggable and face up. It also activates the first queued intro tutorial. A tick
 * that finds an event tutorial able to show does nothing at all. Tutorials are added through
 * Enqueue and handled one per tick.
 */
using Abu.Tweening;
using Core.Utils;
using DataManager;
using EventCenter;
using Presenters.Intro;
using UI;
using UI.FlyingObjects;
using UnityEngine;
using Zenject;

namespace Gameplay
{
    [RequireComponent(typeof(CardFilter))]
    public class TutorialManager : MonoBehaviour
    {
        [Inject] private VisibilityComponentSignals _visibilityComponentSignals;
        [Inject] private GameMechanicsSettings _gameMechanicsSettings;
        [Inject] private CardFilter cardFilter;

        private readonly Collection<IIntroTutorialPresenter> queue = new Collection<IIntroTutorialPresenter>();

        private void Start()
        {
            // Dragging stays off until the first repeating tick re-enables cards, after
            // delayTurorial seconds.
            cardFilter.canDrag = false;
            
            InvokeRepeating(nameof(ShowTutorial), _gameMechanicsSettings.delayTurorial, _gameMechanicsSettings.timingTutorial);
        }

        public void Enqueue(IIntroTutorialPresenter tutorial) => queue.Enqueue(tutorial);

        private void ShowTutorial()
        {
            // While this holds, cards stay locked and the queue does not move.
            if (GameEvents.GetInstance().CanShowEventTutorial()) return;
            
            // Runs on every tick, even with an empty queue, so cards added later are unlocked too.
            EnableAllCards();
            var t = queue.First;
            if (t == null) return;
            
            // An inactive tutorial leaves the queue the first time it is activated; one that is
            // already active stays at the front and is simply set active again.
            if(!t.Active)
                queue.Dequeue();

            t.Active = true;
        }

        private void EnableAllCards()
        {
            var cardEntities = LayerEntityRegistry.GetCardEntities();
            for (var i = 0; i < cardEntities.Count; i++)
            {
                // Only cards whose state is in the board are unlocked and turned face up; the
                // others are left as they are.
                if (!cardEntities[i].State.IsInBoard)
                    continue;

                cardEntities[i].DraggableComponent.enabled = true;
                _visibilityComponentSignals.Invoke(new FaceupCommand(cardEntities[i].Id.Id));
            }
        }
    }
}
