/*
 * Maps action identifiers to the keyboard, mouse-wheel and mouse input profiles that trigger them.
 * All of these live in one static dictionary built when the type is first used. Callers look up a
 * set with GetProfiles, or with GetProfilesWithNewId, which relabels an existing set under a new
 * id and stores it in the same dictionary for later lookups. Several sets come from lazy iterator
 * helpers that append Ctrl/Alt/Shift mouse variants to a base list. The RenewInfoTip set is
 * assembled from other entries, relabelled with its own id. Because those helpers are iterators,
 * their profiles are created each time a set is enumerated, not when the dictionary is built.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;

namespace Quaneren.Presentation.Core.Editors.Actions
{
    /// <summary>
    /// The class holds process-wide state: every caller shares the same dictionary, and entries
    /// added through GetProfilesWithNewId stay for the lifetime of the type.
    /// </summary>
    public static class StandardActionInputs
    {
        /// <summary>
        /// Selects the middle-button state that IncludeAllModifierMouseProfiles passes to the
        /// modifier variants it generates.
        /// </summary>
        private enum MiddleMouseProfile
        {
            /// <summary>
            /// Up gives the variants MouseButtonState.Released for the middle button, and is the
            /// helper's default.
            /// </summary>
            Up,
            /// <summary>
            /// Down gives the variants MouseButtonState.Pressed for the middle button.
            /// </summary>
            Down,
            /// <summary>
            /// Both emits one group of three variants for each middle-button state, six in all.
            /// </summary>
            Both
        }

        /// <summary>
        /// Keys must be unique, because the collection initializer calls Add and a repeated id
        /// would throw while the type initializes, leaving the class unusable. Values are either
        /// arrays, fixed once here, or lazy sequences from the helpers below, which construct their
        /// modifier profiles again on every enumeration. The field is readonly but the dictionary
        /// is not, since GetProfilesWithNewId adds to it.
        /// </summary>
        private static readonly Dictionary<string, IEnumerable<Profile>> Profiles =
            new Dictionary<string, IEnumerable<Profile>>
            {
                {
                    "ZoomIn", new Profile[]
                    {
                        new MouseWheelProfile("ZoomIn", WheelDirection.Up),
                        new ModifierKeyProfile("ZoomIn", Key.OemPlus, KeyState.Down, false,
                            new[] {Key.LeftCtrl, Key.RightCtrl}, ModifierKeyState.One),
                        new KeyProfile("ZoomIn", Key.Add, KeyState.Down, false)
                    }
                },
                {
                    "ZoomOut", new Profile[]
                    {
                        new MouseWheelProfile("ZoomOut", WheelDirection.Down),
                        new ModifierKeyProfile("ZoomOut", Key.OemMinus, KeyState.Down, false,
                            new[] {Key.LeftCtrl, Key.RightCtrl}, ModifierKeyState.One),
                        new KeyProfile("ZoomOut", Key.Subtract, KeyState.Down, false)
                    }
                },
                {
                    "ZoomAll", new[]
                    {
                        new ModifierKeyProfile("ZoomAll", Key.Space, KeyState.Down, false,
                            new[] {Key.LeftCtrl, Key.RightCtrl}, ModifierKeyState.One)
                    }
                },
                {
                    "ZoomSelected", new[]
                    {
                        new KeyProfile("ZoomSelected", Key.F12, KeyState.Down, false)
                    }
                },
                {
                    "Undo", new[]
                    {
                        new ModifierKeyProfile("Undo", Key.Z, KeyState.Down, false, new[] {Key.LeftCtrl, Key.RightCtrl},
                            ModifierKeyState.One)
                    }
                },
                {
                    "Redo", new[]
                    {
                        new ModifierKeyProfile("Redo", Key.Y, KeyState.Down, false, new[] {Key.LeftCtrl, Key.RightCtrl},
                            ModifierKeyState.One),
                        new ModifierKeyProfile("Redo", Key.Z, KeyState.Down, false,
                            new[] {Key.LeftCtrl, Key.RightCtrl, Key.LeftShift, Key.RightShift},
                            ModifierKeyState.Two)
                    }
                },
                {
                    "SelectByMarquee", IncludeAllModifierMouseProfiles("SelectByMarquee", MouseEvent.MouseUp,
                        MouseButtonState.Released,
                        MouseButtonState.Released, new[]
                        {
                            new MouseProfile("SelectByMarquee",
                                MouseEvent.MouseUp, MouseButton.Left)
                        })
                },
                {
                    "ResizeSelectionMarquee", new[]
                    {
                        new MouseProfile("ResizeSelectionMarquee", MouseEvent.MouseMove,
                            MouseButtonState.Pressed, MouseButtonState.Released),
                        new ModifierMouseProfile("ResizeSelectionMarquee", MouseEvent.MouseMove,
                            MouseButtonState.Pressed,
                            MouseButtonState.Released, 1, new[] {Key.LeftShift, Key.RightShift},
                            ModifierKeyState.One)
                    }
                },
                {
                    "Drag", IncludeAllModifierMouseProfiles("Drag", MouseEvent.MouseMove,
                        MouseButtonState.Pressed,
                        MouseButtonState.Released, new[]
                    {
                        new MouseProfile("Drag", MouseEvent.MouseMove,
                            MouseButtonState.Pressed, MouseButtonState.Released)
                    })
                },
                {
                    "CommitDragged", IncludeAllModifierMouseProfiles("CommitDragged", MouseEvent.MouseUp,
                        MouseButtonState.Released,
                        MouseButtonState.Released, new[] {new MouseProfile("CommitDragged", MouseEvent.MouseUp,
                            MouseButton.Left) })
                },
                {
                    "EnableStickyDrag", new[]
                    {
                        new MouseProfile("EnableStickyDrag", MouseEvent.MouseDown, MouseButtonState.Pressed,
                            MouseButtonState.Released)
                    }
                },
                {
                    "DisableStickyDrag", new[]
                    {
                        new MouseProfile("DisableStickyDrag", MouseEvent.MouseUp, MouseButton.Left)
                    }
                },
                {
                    "Pan", IncludeAllModifierMouseProfiles("Pan", MouseEvent.MouseMove,
                        MouseButtonState.Released, MouseButtonState.Released, new[]
                        {
                            new MouseProfile("Pan", MouseEvent.MouseMove,
                                MouseButtonState.Released, MouseButtonState.Released),
                            new MouseProfile("Pan", MouseEvent.MouseMove,
                                MouseButtonState.Released, MouseButtonState.Released, MouseButtonState.Pressed)
                        }, MiddleMouseProfile.Both)
                },
                {
                    "EnablePanning", IncludeAllModifierMouseProfiles("EnablePanning",
                        MouseEvent.MouseDown, MouseButtonState.Released,
                        MouseButtonState.Released, new Profile[]
                        {
                            new KeyProfile("EnablePanning", Key.Space, KeyState.Down,
                                false),
                            new MouseProfile("EnablePanning", MouseEvent.MouseDown,
                                MouseButtonState.Released, MouseButtonState.Released, MouseButtonState.Pressed)
                        }, MiddleMouseProfile.Down)
                },
                {
                    "DisablePanning", IncludeAllModifierMouseProfiles("DisablePanning", MouseEvent.MouseUp,
                        MouseButtonState.Released,
                        MouseButtonState.Released, new Profile[]
                        {
                            new KeyProfile("DisablePanning", Key.Space, KeyState.Up, false),
                            new MouseProfile("DisablePanning", MouseEvent.MouseUp,
                                MouseButton.Middle)
                        })
                },
                {
                    "DeselectAll", new[]
                    {
                        new KeyProfile("DeselectAll", Key.Escape, KeyState.Down,
                            false)
                    }
                },
                {
                    "UnselectAll", new[]
                    {
                        new MouseProfile("UnselectAll", MouseEvent.MouseUp, MouseButton.Left)
                    }
                },
                {
                    "HoverOnVisual", IncludeAllModifierMouseProfiles("HoverOnVisual", MouseEvent.MouseMove,
                        MouseButtonState.Released, MouseButtonState.Released, new Profile[]
                        {
                            new MouseProfile("HoverOnVisual", MouseEvent.MouseMove,
                                MouseButtonState.Released,
                                MouseButtonState.Released),
                            new MouseProfile("HoverOnVisual", MouseEvent.MouseMove,
                                MouseButtonState.Pressed,
                                MouseButtonState.Released),
                            new MouseProfile("HoverOnVisual", MouseEvent.MouseMove,
                                MouseButtonState.Released,
                                MouseButtonState.Released, MouseButtonState.Pressed),
                            new MouseProfile("HoverOnVisual", MouseEvent.MouseUp,
                                MouseButton.Left)
                        })
                },
                {
                    "SelectMultiple", new Profile[]
                    {
                        new ModifierMouseProfile("SelectMultiple", MouseEvent.MouseDown, MouseButtonState.Pressed,
                            MouseButtonState.Released,
                            new[] {Key.LeftShift, Key.RightShift}, ModifierKeyState.One)
                    }
                },
                {
                    "SelectAll", new Profile[]
                    {
                        new ModifierKeyProfile("SelectAll", Key.A, KeyState.Down, false,
                            new[] {Key.LeftCtrl, Key.RightCtrl},
                            ModifierKeyState.One)
                    }
                },
                {
                    "SelectSingle", new[]
                    {
                        new MouseProfile("SelectSingle", MouseEvent.MouseDown, MouseButtonState.Pressed,
                            MouseButtonState.Released)
                    }
                },
                {
                    "Paste", new[]
                    {
                        new ModifierKeyProfile("Paste", Key.V, KeyState.Down, false, new[] {Key.LeftCtrl, Key.RightCtrl},
                            ModifierKeyState.One)
                    }
                },
                {
                    "Copy", new[]
                    {
                        new ModifierKeyProfile("Copy", Key.C, KeyState.Down, false, new[] {Key.LeftCtrl, Key.RightCtrl},
                            ModifierKeyState.One)
                    }
                },
                {
                    "Cut", new[]
                    {
                        new ModifierKeyProfile("Cut", Key.X, KeyState.Down, false, new[] {Key.LeftCtrl, Key.RightCtrl},
                            ModifierKeyState.One)
                    }
                },
                {
                    "RotateAboutCenter", new[]
                    {
                        new ModifierMouseProfile("RotateAboutCenter", MouseEvent.MouseMove, MouseButtonState.Pressed,
                            MouseButtonState.Released,
                            new[] {Key.LeftAlt, Key.RightAlt}, ModifierKeyState.One)
                    }
                },
                {
                    "RotateAboutCentroid", new[]
                    {
                        new ModifierMouseProfile("RotateAboutCentroid", MouseEvent.MouseMove, MouseButtonState.Pressed,
                            MouseButtonState.Released,
                            new[] {Key.LeftShift, Key.LeftAlt, Key.RightShift, Key.RightAlt}, ModifierKeyState.Two)
                    }
                },
                {
                    "CommitRotationAboutCenter", new[]
                    {
                        new MouseProfile("CommitRotationAboutCenter", MouseEvent.MouseUp, MouseButton.Left),
                        new ModifierMouseProfile("CommitRotationAboutCenter", MouseEvent.MouseUp, MouseButton.Left,
                            new[] {Key.LeftAlt, Key.RightAlt}, ModifierKeyState.One)
                    }
                },
                {
                    "CommitRotationAboutCentroid", new[]
                    {
                        new MouseProfile("CommitRotationAboutCentroid", MouseEvent.MouseUp, MouseButton.Left),
                        new ModifierMouseProfile("CommitRotationAboutCentroid", MouseEvent.MouseUp, MouseButton.Left,
                            new[] {Key.LeftShift, Key.LeftAlt, Key.RightShift, Key.RightAlt}, ModifierKeyState.Two)
                    }
                },
                {
                    "RenewInfoTip", BuildRenewInfoTipProfiles()
                },
                {
                    "Remove", new[]
                    {
                        new KeyProfile("Remove", Key.Delete, KeyState.Down, false)
                    }
                },
                {
                    "EnableSelectingMultiple", new[]
                    {
                        new KeyProfile("EnableSelectingMultiple", Key.LeftShift, KeyState.Down, false),
                        new KeyProfile("EnableSelectingMultiple", Key.RightShift, KeyState.Down, false)
                    }
                },
                {
                    "DisableSelectingMultiple", new[]
                    {
                        new KeyProfile("DisableSelectingMultiple", Key.LeftShift, KeyState.Up, false),
                        new KeyProfile("DisableSelectingMultiple", Key.RightShift, KeyState.Up, false),
                        new ModifierKeyProfile("DisableSelectingMultiple", Key.LeftShift, KeyState.Up, false,
                            new[] {Key.LeftAlt, Key.RightAlt}, ModifierKeyState.One),
                        new ModifierKeyProfile("DisableSelectingMultiple", Key.RightShift, KeyState.Up, false,
                            new[] {Key.LeftAlt, Key.RightAlt}, ModifierKeyState.One),
                    }
                },
            };

        /// <summary>
        /// Returns the stored sequence itself, or null when the id is unknown, so callers must test
        /// for null rather than for an empty sequence. A null actionId makes ContainsKey throw
        /// ArgumentNullException.
        /// </summary>
        public static IEnumerable<Profile> GetProfiles(string actionId)
        {
            return Profiles.ContainsKey(actionId) ? Profiles[actionId] : null;
        }

        /// <summary>
        /// Yields the caller's profiles first, in their given order, then three
        /// ModifierMouseProfile variants per chosen middle-button state, built from the same event
        /// and left/right states. For example, Pan passes two base profiles with Both, giving 2 + 3
        /// + 3 = 8 profiles. SelectByMarquee passes one profile and takes the Up default, giving 1
        /// + 3 = 4, all with the middle button Released.
        /// </summary>
        private static IEnumerable<Profile> IncludeAllModifierMouseProfiles(string id, MouseEvent mouseEvent,
            MouseButtonState leftButtonState,
            MouseButtonState rightButtonState, IEnumerable<Profile> additionalProfiles,
            MiddleMouseProfile middleMouseProfile = MiddleMouseProfile.Up)
        {
            // As an iterator, this body does not run when the dictionary is built.
            // additionalProfiles is read only when the result is enumerated, and read again on
            // every later enumeration.
            foreach (var b in additionalProfiles)
            {
                yield return b;
            }

            // Both emits the Pressed variants before the Released ones, so the set's order follows
            // this branch.
            if (middleMouseProfile == MiddleMouseProfile.Both)
            {
                foreach (var b in
                    GetAllModifierMouseProfiles(id, mouseEvent, leftButtonState, rightButtonState,
                        MouseButtonState.Pressed))
                {
                    yield return b;
                }

                foreach (var b in
                    GetAllModifierMouseProfiles(id, mouseEvent, leftButtonState, rightButtonState,
                        MouseButtonState.Released))
                {
                    yield return b;
                }
            }
            else
            {
                // Down maps to Pressed, and Up, the default, maps to Released, so each of these
                // cases yields exactly three variants.
                foreach (var b in GetAllModifierMouseProfiles(id, mouseEvent, leftButtonState, rightButtonState,
                    middleMouseProfile == MiddleMouseProfile.Down
                        ? MouseButtonState.Pressed
                        : MouseButtonState.Released))
                {
                    yield return b;
                }
            }
        }

        /// <summary>
        /// Produces three profiles that share the id, the event, all three button states,
        /// MouseButton.Left, the value 1 and the same six-key modifier list. They differ only in
        /// ModifierKeyState, which is One, Two and Three in turn.
        /// </summary>
        private static IEnumerable<Profile> GetAllModifierMouseProfiles(string id, MouseEvent mouseEvent,
            MouseButtonState leftButtonState, MouseButtonState rightButtonState, MouseButtonState middleButtonState)
        {
            // Each yield statement runs a constructor, so two enumerations of one set give
            // distinct objects built from the same arguments.
            yield return new ModifierMouseProfile(id, mouseEvent, leftButtonState, rightButtonState,
                middleButtonState,
                MouseButton.Left, 1, new[] {Key.LeftCtrl, Key.RightCtrl, Key.LeftAlt, Key.RightAlt, Key.LeftShift, Key.RightShift}, ModifierKeyState.One);
            yield return new ModifierMouseProfile(id, mouseEvent, leftButtonState, rightButtonState,
                middleButtonState, MouseButton.Left, 1,
                new[] {Key.LeftCtrl, Key.RightCtrl, Key.LeftAlt, Key.RightAlt, Key.LeftShift, Key.RightShift},
                ModifierKeyState.Two);
            yield return new ModifierMouseProfile(id, mouseEvent, leftButtonState, rightButtonState,
                middleButtonState,
                MouseButton.Left, 1, new[] {Key.LeftCtrl, Key.RightCtrl, Key.LeftAlt, Key.RightAlt, Key.LeftShift, Key.RightShift},
                ModifierKeyState.Three);
        }

        /// <summary>
        /// Builds a leading profile of its own, then relabels four other entries through WithId.
        /// Reading Profiles here works only because this is an iterator: the body first runs at
        /// enumeration, after the static field has been assigned. An eager version would run inside
        /// the dictionary's own initializer while Profiles is still null. The four referenced keys
        /// must stay in the dictionary, or enumeration throws KeyNotFoundException.
        /// </summary>
        private static IEnumerable<Profile> BuildRenewInfoTipProfiles()
        {
            // This left-button MouseUp profile comes first, followed by the Drag, Pan,
            // RotateAboutCenter and RotateAboutCentroid profiles in that order.
            yield return new MouseProfile("RenewInfoTip", MouseEvent.MouseUp, MouseButton.Left);
            // Drag contributes four profiles: its base MouseMove profile plus three modifier
            // variants. Enumerating it here also rebuilds those lazy variants.
            foreach (var b in Profiles["Drag"].Select(p => p.WithId("RenewInfoTip")))
            {
                yield return b;
            }

            // Pan contributes eight profiles, because it uses Both and gets modifier variants for
            // each middle-button state.
            foreach (var b in Profiles["Pan"].Select(p => p.WithId("RenewInfoTip")))
            {
                yield return b;
            }

            // Each rotate entry is a one-element array, so the total comes to 1 + 4 + 8 + 1 + 1 =
            // 15 profiles.
            foreach (var b in Profiles["RotateAboutCenter"].Select(p => p.WithId("RenewInfoTip")))
            {
                yield return b;
            }

            foreach (var b in Profiles["RotateAboutCentroid"].Select(p => p.WithId("RenewInfoTip")))
            {
                yield return b;
            }
        }

        /// <summary>
        /// Returns null when oldActionId is unknown. Otherwise, if newActionId is not yet a key, it
        /// stores a relabelled copy of the old set under that key, so later
        /// GetProfiles(newActionId) calls also find it. If newActionId already exists, the stored
        /// set is returned as it is, and oldActionId only has to exist. For example, ("Undo",
        /// "Custom") followed by ("Redo", "Custom") returns the Undo-based set both times.
        /// </summary>
        public static IEnumerable<Profile> GetProfilesWithNewId(string oldActionId, string newActionId)
        {
            if (!Profiles.ContainsKey(oldActionId))
            {
                return null;
            }

            // When the old and new ids are equal, the key already exists, so the original set is
            // returned without relabelling.
            if (!Profiles.ContainsKey(newActionId))
            {
                // The stored value is a lazy Select over the old sequence, so WithId runs on every
                // enumeration rather than once here. Enumerating it also re-enumerates the old
                // entry, including any lazy helper behind it.
                Profiles.Add(newActionId, Profiles[oldActionId].Select(p => p.WithId(newActionId)));
            }

            // Reads the entry back from the dictionary, so every call for a given new id returns
            // the same stored sequence object.
            return Profiles[newActionId];
        }
    }
}
