/*
 * Keeps the set of cards, using six prototype card view models registered at construction as
 * factories; cardInstances holds the cards created from them or restored from local settings.
 * Initialize must run first. It marks card types that fail their sanity check as disabled,
 * restores saved cards, creates high-priority new cards and shows both through the dispatcher,
 * then starts a repeating task. On each tick CalculateCards does any save requested through
 * saveCardsOffThread, re-checks hidden cards and builds new ones. UpdateCards then applies that
 * result by refreshing visible cards, raising CardShown and CardCompleted, and dropping cards that
 * report IsRemove.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Event;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Modules.OfficeTools.Helpers;
using Microsoft.Practices.Unity;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel;
using ALNEVIO.RSProduction.Framework.UI.Services;
using Library.Logic;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class CardService
    {
        public delegate void NewCardEventHandler(BaseCardViewModel card);

        public delegate void CardCompletedEventHandler(BaseCardViewModel card);

        private readonly IUnityContainer container;

        private readonly IDispatcherHelper dispatcher;
        private readonly IEventDispatcher eventDispatcher;

        private readonly IEnvironment environment;

        /// <summary>
        /// Prototype cards, one per registered type, that answer GetScopes and GetInstance to
        /// create the cards that are actually kept; their TypeName is also what disabledCardTypes
        /// is matched against.
        /// </summary>
        private readonly List<BaseCardViewModel> cardTypes = new List<BaseCardViewModel>();

        /// <summary>
        /// Cards known to the service, visible or hidden. ResolveAndShowCards adds a card only when
        /// no other card here has the same TypeName and an equal Scope, and this list is what gets
        /// serialized into the CardSettings local setting.
        /// </summary>
        private readonly List<BaseCardViewModel> cardInstances = new List<BaseCardViewModel>();
        private readonly ILog log;

        /// <summary>
        /// Window handed to UpdateInstance as start = now minus this span and end = now; with the
        /// default of 30 days, a card refreshed now looks at the last 30 days.
        /// </summary>
        private TimeSpan lookbackPeriod = new TimeSpan(30, 0, 0, 0);
        /// <summary>
        /// Rebuilt by LoadCardTypeSettings; every filter compares by TypeName, so instances of a
        /// disabled type are skipped when refreshing, creating and removing cards.
        /// </summary>
        private List<BaseCardViewModel> disabledCardTypes = new List<BaseCardViewModel>();
        /// <summary>
        /// Empty until EnableCardUpdates registers the continuous task; afterwards it keeps that
        /// task's id, so later calls re-enable the task instead of registering another one.
        /// </summary>
        private Guid currentUpdateThread = Guid.Empty;
        private int cardRefreshInterval = 5000;
        /// <summary>
        /// Set on the GUI side by SaveCards, ResolveAndShowCards and RemoveCards, and consumed by
        /// CalculateCards, which writes the settings and then clears it, so the JSON work happens
        /// on the update task rather than in the caller.
        /// </summary>
        private bool saveCardsOffThread = false;

        /// <summary>
        /// RegisterTypes runs at the end and passes log and dispatcher to every prototype, so both
        /// have to be assigned before that call.
        /// </summary>
        public CardService(IUnityContainer container,
                           IDispatcherHelper dispatcher,
                           IEnvironment environment,
                           IEventDispatcher eventDispatcher)
        {
            this.eventDispatcher = eventDispatcher;
            this.container = container;
            this.dispatcher = dispatcher;
            log = container.Resolve<ILog>();
            this.environment = environment;
            RegisterTypes(container);
        }

        public IEnumerable<BaseCardViewModel> CardTypes
        {
            get { return cardTypes; }
        }

        public IEnumerable<BaseCardViewModel> CardInstances
        {
            get { return cardInstances; }
        }

        public event NewCardEventHandler CardShown;

        public event CardCompletedEventHandler CardCompleted;

        /// <summary>
        /// The event dispatcher repeatedly runs CalculateCards and hands its result to UpdateCards,
        /// at the interval given by cardRefreshInterval.
        /// </summary>
        public void EnableCardUpdates()
        {
            if (currentUpdateThread == Guid.Empty)
            {
                currentUpdateThread = eventDispatcher.RegisterContinuousGuiTask("CardService",
                                                                                CalculateCards,
                                                                                UpdateCards,
                                                                                interval: cardRefreshInterval);
            }
            else
            {
                eventDispatcher.EnableContinuousGuiTask(currentUpdateThread);
            }
        }

        /// <summary>
        /// The task id is kept, so a later EnableCardUpdates resumes the same task.
        /// </summary>
        public void DisableCardUpdates()
        {
            if (currentUpdateThread != Guid.Empty)
            {
                eventDispatcher.DisableContinuousGuiTask(currentUpdateThread, false);
            }
        }

        public void Dispose()
        {
            DisableCardUpdates();
        }

        /// <summary>
        /// Adds one prototype per card type in a fixed order, which is the order GetNewCards scans
        /// them; calling this again appends a second set. The environment passed here is resolved
        /// from the container, not taken from the injected field.
        /// </summary>
        public void RegisterTypes(IUnityContainer container)
        {
            var environment = container.Resolve<IEnvironment>();
            cardTypes.Add(new GuidedTourCardViewModel(this.container, environment, dispatcher, log, this.container.Resolve<IGuidedTourService>()));
    		cardTypes.Add(new ReadMeCardViewModel(this.container, environment, dispatcher, log));
    		cardTypes.Add(new BlogCardViewModel(this.container, environment, dispatcher, log));
    		cardTypes.Add(new MostRecentCardViewModel(this.container, environment, dispatcher, log, this.container.Resolve<IMenuService>()));
    		cardTypes.Add(new MostFrequentCardViewModel(this.container, environment, dispatcher, log, this.container.Resolve<IMenuService>()));
    		cardTypes.Add(new UserNewsCardViewModel(this.container, environment, dispatcher, log));
        }

        public List<BaseCardViewModel> GetAvailableCardTypes()
        {
            return cardTypes;
        }

        /// <summary>
        /// Starts a fresh disabled list on every call, so a type that now passes its sanity check
        /// is enabled again; enabled types get their scopes computed up front.
        /// </summary>
        private void LoadCardTypeSettings()
        {
            disabledCardTypes = new List<BaseCardViewModel>();

            foreach (var card in GetAvailableCardTypes())
            {
                if (card.DisabledBySanityCheck())
                {
                    disabledCardTypes.Add(card);
                }
                else
                {
                    card.EnabledScopes = card.GetScopes();
                }
            }
        }

        /// <summary>
        /// Only raises the flag; the write happens on the next CalculateCards tick, so nothing is
        /// persisted while updates are disabled.
        /// </summary>
        public void SaveCards()
        {
            saveCardsOffThread = true;
        }

        /// <summary>
        /// Stores a JSON array of strings, each of them the JSON of a (TypeName, card JSON) tuple;
        /// GetSavedCards undoes the two layers in reverse order. The ProxyItemJsonConverter applies
        /// only to the card body.
        /// </summary>
        private void SaveCards(List<BaseCardViewModel> cards)
        {

			var savedCardTypes = new List<string>();
            foreach (var card in cards)
            {
                var cardSettings = new Tuple<string, string>(
                    card.TypeName,
                    JsonConvert.SerializeObject(card,
                                                new ProxyItemJsonConverter(environment)));

                savedCardTypes.Add(JsonConvert.SerializeObject(cardSettings));
            }

            environment.LocalSettings["CardSettings"] = JsonConvert.SerializeObject(savedCardTypes);
        }

        /// <summary>
        /// A missing or blank setting yields an empty list. A bad entry is logged and skipped,
        /// while an error outside the entry loop is logged and the cards collected so far are
        /// returned.
        /// </summary>
        private List<BaseCardViewModel> GetSavedCards()
        {
            var pinnedCards = new List<BaseCardViewModel>();
            try
            {
                if (environment.LocalSettings.Variables.ContainsKey("CardSettings"))
                {
                    var pinnedCardsSerialized = environment.LocalSettings["CardSettings"];
                    if (!string.IsNullOrWhiteSpace(pinnedCardsSerialized))
                    {
                        var settings = new JsonSerializerSettings();
                        settings.Converters = new List<JsonConverter>() { new ProxyItemJsonConverter(environment) };
                        // Replace makes PopulateObject swap in the saved collections and objects
                        // instead of merging them into the ones the freshly resolved card already
                        // created.
                        settings.ObjectCreationHandling = ObjectCreationHandling.Replace;

                        var savedCardTypes = JsonConvert.DeserializeObject<List<string>>(pinnedCardsSerialized);
                        foreach (var savedCardSettings in savedCardTypes)
                        {
                            try
                            {
                                var cardSettings =
                                    JsonConvert.DeserializeObject<Tuple<string, string>>(savedCardSettings);

                                // Item1 is the saved TypeName, so it has to be a name Type.GetType
                                // can resolve; the container builds a fresh card, which the JSON
                                // then fills.
                                BaseCardViewModel card =
                                    (BaseCardViewModel)container.Resolve(Type.GetType(cardSettings.Item1));

                                JsonConvert.PopulateObject(cardSettings.Item2,
                                                           card,
                                                           settings);

                              
                                // Restored cards without a scope are dropped. The others are
                                // initialized and refreshed over the lookback window, and a card
                                // that then reports IsRemove is not restored.
                                if (card.Scope != null)
                                {
                                    card.Initialize();
                                    card.UpdateInstance(ALNEVIO.RSProduction.Data.Client.Model.RSDateTime.Now.AddSeconds(-lookbackPeriod.TotalSeconds), ALNEVIO.RSProduction.Data.Client.Model.RSDateTime.Now);
                                    if (!card.IsRemove)
                                    {
                                        pinnedCards.Add(card);
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                log?.Error("Couldn't load pinned card with setting: " + savedCardSettings,
                                           "CardService::GetSavedPinnedCards");
                                continue;
                            }
                        }
                    }
                }

            }
            catch (Exception exception)
            {
                log?.Error("Unable to load pinned tabs",
                           exception,
                           "CardService::GetSavedPinnedCards");
            }

            return pinnedCards;
        }

        /// <summary>
        /// The span is read again on each tick, so a new value applies from the next refresh
        /// onward.
        /// </summary>
        public void SetLookbackPeriod(TimeSpan span)
        {
            lookbackPeriod = span;
        }

        /// <summary>
        /// LoadCardTypeSettings must run before GetNewCards, which skips disabled types. Only types
        /// with Priority of at least 50 are created here; the update task later creates the rest
        /// with a threshold of 0.
        /// </summary>
        public void Initialize()
        {
            LoadCardTypeSettings();

            var savedCards = GetSavedCards();
            var newCards = GetNewCards(null, null, 50);

            // Both lists are shown in one synchronous dispatcher call. Saved cards go first and
            // don't set the save flag because they came from settings. At this point they are
            // already in cardInstances, so a new card with the same type and scope as a restored
            // one is rejected by ResolveAndShowCards.
            dispatcher.InvokeSynchronized(delegate
                                          {
                                              ResolveAndShowCards(savedCards, false);

                                              ResolveAndShowCards(newCards);
                                          },
                                          60000);

            EnableCardUpdates();
        }

        /// <summary>
        /// Item1 holds the cards to show and Item2 the cards to complete. A visible card that turns
        /// hidden during its refresh gets CardCompleted but stays in cardInstances, so a later
        /// CalculateCards can bring it back. Any exception is logged and ends the rest of this
        /// tick.
        /// </summary>
        private void UpdateCards(IContinuousTaskResult calculation)
        {
            try
            {
                var calculatedCards =
                    calculation.Result as Tuple<List<BaseCardViewModel>, List<BaseCardViewModel>>;
                var newCards =
                    calculatedCards.Item1;
                var removeCards =
                    calculatedCards.Item2;

                DateTime start = RSDateTime.Now.Subtract(this.lookbackPeriod);
                DateTime end = RSDateTime.Now;

                foreach (var card in removeCards)
                {
                    CardCompleted(card);
                }

                foreach (var card in cardInstances.Where(x => !disabledCardTypes.Any(y => y.TypeName == x.TypeName) && !x.Hidden).ToList())
                {
                    card.UpdateInstance(start,
                                        end);
                    if (card.Hidden)
                    {
                        CardCompleted(card);
                    }
                }

                if (newCards.Count > 0)
                {
                    ResolveAndShowCards(newCards);
                }

                // Cards that report IsRemove after the refresh leave cardInstances through
                // RemoveCards, which also schedules a save.
                var cardToRemove = cardInstances.Where(x => !disabledCardTypes.Any(y => y.TypeName == x.TypeName) && x.IsRemove).ToList();
                RemoveCards(cardToRemove);
            }
            catch (Exception exception)
            {
                log?.Error("GUI update", exception, "CardService::UpdateCards");
            }
        }

        /// <summary>
        /// The deferred save has its own try, so a failed save doesn't stop the card scan; the flag
        /// is cleared only after a successful save, so a failure is retried on the next tick.
        /// Hidden cards of enabled types are then refreshed, and those that became visible are
        /// returned together with fresh instances from GetNewCards with no priority threshold.
        /// </summary>
        private ContinuousTaskResult CalculateCards(object cancellationToken)
        {
            List<BaseCardViewModel> newCards = new List<BaseCardViewModel>();
            List<BaseCardViewModel> removeCards = new List<BaseCardViewModel>();

            try
            {
                if (saveCardsOffThread)
                {
                    SaveCards(cardInstances.ToList());
                    saveCardsOffThread = false;
                }
            }
            catch (Exception ex)
            {
                log?.Error("Error background saving changes to pinned cards", ex, "CardService::UpdateCards");
            }

            try
            {
                DateTime start = RSDateTime.Now.Subtract(this.lookbackPeriod);
                DateTime end = RSDateTime.Now;
                foreach (var card in cardInstances.Where(x => !disabledCardTypes.Any(y => y.TypeName == x.TypeName) && x.Hidden).ToList())
                {
                    try
                    {
                        card.UpdateInstance(start,
                                            end);

                        if (!card.Hidden)
                        {
                            newCards.Add(card);
                        }
                    }
                    catch (Exception exception)
                    {
                        log?.Error("Error updating card (" + card.TypeName + ")", exception, "CardService::UpdateCards");
                    }
                }

                newCards.AddRange(GetNewCards(start, end));
            }
            catch (Exception exception)
            {
                log?.Error("Error updating cards", exception, "CardService::CalculateCards");
            }

            return new ContinuousTaskResult
                   {
                       Result = new Tuple<List<BaseCardViewModel>,
                                          List<BaseCardViewModel>>(newCards, removeCards)
                   };
        }

        /// <summary>
        /// For each enabled prototype at or above priorityThreshold, recomputes its scopes and asks
        /// for one instance per scope that has no existing card with the same TypeName and an equal
        /// Scope. Null instances are dropped and failures are logged per scope. Example: with a
        /// threshold of 50, a type of Priority 60 qualifies and one of 40 does not.
        /// </summary>
        private List<BaseCardViewModel> GetNewCards(DateTime? start = null, DateTime? end = null, uint priorityThreshold = 0)
        {
            List<BaseCardViewModel> newCards = new List<BaseCardViewModel>();
            foreach (var cardType in cardTypes)
            {
                if (!disabledCardTypes.Any(x => x.TypeName == cardType.TypeName) && cardType.Priority >= priorityThreshold)
                {
                    
                    cardType.EnabledScopes = cardType.GetScopes();
                   
                    foreach (var scope in cardType.EnabledScopes)
                    {
                        try
                        {
                            if (!cardInstances.Any(x => 
                                                   x.Scope.Equals(scope) && 
                                                   x.TypeName == cardType.TypeName)
                                                   ) { 
                            
                         
                                var newCardType = cardType.GetInstance(scope, start, end);
                                if (newCardType != null)
                                {
                                    newCards.Add(newCardType);
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            log?.Error("Error getting new card (" + cardType.TypeName + ")", exception, "CardService::UpdateCards");
                        }
                    }
                }
            }

            return newCards;
        }

        /// <summary>
        /// Makes a card visible and raises CardShown directly, without the scope check, view
        /// resolution or save flag that ResolveAndShowCards applies.
        /// </summary>
        public void ReshowCard(BaseCardViewModel card)
        {
            card.Hidden = false;
            if (!cardInstances.Contains(card))
            {
                cardInstances.Add(card);
            }

            CardShown(card);
        }

        /// <summary>
        /// A view is resolved for every visible card that lacks one, even a card that is then
        /// rejected. A card is kept only if it has a scope and no other card in cardInstances
        /// shares its TypeName and equal Scope. Kept hidden cards are stored, but CardShown is
        /// raised only for visible ones.
        /// </summary>
        private void ResolveAndShowCards(List<BaseCardViewModel> newCards, bool triggerAutosave = true)
        {
            foreach (var shownCard in newCards)
            {
                if (!shownCard.Hidden &&
                    shownCard.View == null)
                {
                    shownCard.ResolveView();
                }

                if (shownCard.Scope != null &&
                    !cardInstances.Any(x => !ReferenceEquals(x, shownCard) && x.Scope.Equals(shownCard.Scope) && x.TypeName == shownCard.TypeName))
                {
                    if (!cardInstances.Contains(shownCard))
                    {
                        cardInstances.Add(shownCard);
                    }
                    if (triggerAutosave)
                    {
                        saveCardsOffThread = true;
                    }

                    if (!shownCard.Hidden)
                    {
                        CardShown(shownCard);
                    }
                }
            }
        }

        /// <summary>
        /// An empty list does nothing, not even set the save flag; otherwise each card leaves
        /// cardInstances and raises CardCompleted, and the next CalculateCards tick persists the
        /// shorter list.
        /// </summary>
        private void RemoveCards(List<BaseCardViewModel> removeCards)
        {
            if (removeCards.Any())
            {
                saveCardsOffThread = true;
                foreach (var card in removeCards)
                {
                    cardInstances.Remove(card);
                    CardCompleted(card);
                }
            }
        }
    }
}
