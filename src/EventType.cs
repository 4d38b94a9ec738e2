/*
 * Defines the event codes passed between game components, and the listener contract that receives
 * each code along with the component that sent it.
 */
using UnityEngine;

public enum EVENT_TYPE
{
    /// <summary>
    /// Value 0 is the default of any unset EVENT_TYPE field.
    /// </summary>
    NULL = 0,
    GAME_INIT = 1,
    GAME_END = 2,
    GAME_SCORE_CHANGED = 3,
    GAMER_SIRA = 4,
    GAMER_CARD_ATTIM = 5,
    GAMER_CARD_ALDIM = 6,
    GAMER_CARD_TOPLADIM = 7,
    CARD_OK = 8,
    CARD_TIKLANDI = 9,
    BLOF_YAPILDI = 10,
    GUESS = 11,
    GUESSED = 12,
    PHOTON_GUESSED = 13,
    PHOTON_CARD_TIKLANDI = 14,
    PHOTON_DECK_CREATED = 15,
    START_TALK = 16,
    TALK_GAMER = 17,
    CARD_AT = 18,
    KARO_TIKLANDI = 19,
}

public interface IListener
{
    void OnEvent(EVENT_TYPE Event_Type, Component Sender);
}
