/*
 * Wires two GameObjects together by reflection. Each component whose type carries a
 * BindBridgeInterfaceAttribute is paired with the first component on the other object that
 * implements the named interface. For each pair, methods marked BindBridgeEvent are added as
 * handlers to the same-named event on the partner, and then one method marked BindBridgeSubscribe
 * is called, optionally receiving the partner. Binding runs side1 to side2, then side2 to side1,
 * and stops at the first failure. Unbinding also covers both directions: it calls the unsubscribe
 * method before removing handlers and skips missing partners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Bridge.Binder
{
    public class BindHelper
    {
        /// <summary>
        /// Used for event lookup on the partner's type; without DeclaredOnly, public events
        /// inherited from base classes are found as well.
        /// </summary>
        private static readonly BindingFlags eventBindingFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        /// <summary>
        /// DeclaredOnly makes each level of the walk in IterateMethodInfoToBase yield just the
        /// methods that type declares, so a method inherited by a subclass is not reported again at
        /// every level.
        /// </summary>
        private static readonly BindingFlags methodBindingFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly | BindingFlags.Instance;

        public static bool BindBridge(GameObject side1, GameObject side2)
        {
            // The && short-circuits: if side1 fails, side2's components are never bound, and the
            // failing side may already be partly bound, so callers undo it with UnbindBridge,
            // which tolerates partial state.
            return BindBridgeSide(side1, side2) && BindBridgeSide(side2, side1);
        }

        public static void UnbindBridge(GameObject side1, GameObject side2)
        {
            // Both directions are undone whatever had actually been bound; the undo steps skip
            // anything they cannot find.
            UnbindBridgeSide(side1, side2);
            UnbindBridgeSide(side2, side1);
        }

        private static bool BindBridgeSide(GameObject bindSide, GameObject bindTo)
        {
            Component[] components = bindSide.GetComponents(typeof(Component));
            if (components != null)
            {
                foreach (Component bridgeComponent in components)
                {
                    // The lookup passes inherit = true, so the attribute may come from a base
                    // class of the component's type, subject to the attribute's own usage
                    // settings.
                    var bridgeInterfaceAttribute = (BindBridgeInterfaceAttribute)Attribute.GetCustomAttribute(bridgeComponent.GetType(), typeof(BindBridgeInterfaceAttribute), true);
                    if (bridgeInterfaceAttribute != null)
                    {
                        // Several components on this side may name the same interface; all of them
                        // bind to the same partner, the first match on bindTo.
                        Component otherSideComponent = GetComponentImplementingInterface(bindTo, bridgeInterfaceAttribute.InterfaceType);
                        if (otherSideComponent == null)
                        {
                            Debug.LogErrorFormat("BindBridge: Cannot find corresponding component implementing interface of type '{0}' on side \"{1}\" for component \"{2}\" ({3}) on side \"{4}\".",
                                bridgeInterfaceAttribute.InterfaceType.Name, bindTo.name, bridgeComponent.name, bridgeComponent.GetType().Name, bindSide.name);
                            // Returns at the first problem; components handled earlier in this
                            // loop stay bound.
                            return false;
                        }

                        // Handlers are attached before the subscribe method runs, so any partner
                        // event raised during subscription already reaches this component's
                        // handlers.
                        if (!BindEvents(bridgeComponent, otherSideComponent))
                            return false;
                        if (!InvokeSubscribeMethod(bridgeComponent, otherSideComponent))
                            return false;
                    }
                }
            }
            // Also true when the object has no attributed components at all.
            return true;
        }

        private static bool UnbindBridgeSide(GameObject bindSide, GameObject bindTo)
        {
            Component[] components = bindSide.GetComponents(typeof(Component));
            if (components != null)
            {
                foreach (Component bridgeComponent in components)
                {
                    var bridgeInterfaceAttribute = (BindBridgeInterfaceAttribute)Attribute.GetCustomAttribute(bridgeComponent.GetType(), typeof(BindBridgeInterfaceAttribute), true);
                    if (bridgeInterfaceAttribute != null)
                    {
                        // A missing partner is skipped without logging, unlike in binding, so
                        // undoing a partial bind cannot fail here.
                        Component otherSideComponent = GetComponentImplementingInterface(bindTo, bridgeInterfaceAttribute.InterfaceType);
                        if (otherSideComponent != null)
                        {
                            // Reverse of the bind order: the unsubscribe method runs while the
                            // event handlers are still attached, and only then are the handlers
                            // removed.
                            InvokeUnsubscribeMethod(bridgeComponent, otherSideComponent);
                            UnbindEvents(bridgeComponent, otherSideComponent);
                        }
                    }
                }
            }
            // Unbinding never reports failure; problems are logged or skipped inside the helpers.
            return true;
        }

        private static Component GetComponentImplementingInterface(GameObject gameObject, Type interfaceType)
        {
            Component[] components = gameObject.GetComponents(typeof(Component));
            if (components != null)
            {
                foreach (Component component in components)
                {
                    // IsAssignableFrom accepts the component's own class, a base class or an
                    // implemented interface; the first component in GetComponents order wins, and
                    // null means none matched.
                    if (interfaceType.IsAssignableFrom(component.GetType()))
                        return component;
                }
            }
            return null;
        }

        private static bool BindEvents(Component component, Component bindToComponent)
        {
            Type type = component.GetType();
            Type bindToType = bindToComponent.GetType();

            // Methods come from the component's class and its bases up to, but not including,
            // MonoBehaviour or Component.
            IEnumerable<MethodInfo> methods = IterateMethodInfoToBase(type, methodBindingFlags,
                typeof(MonoBehaviour), typeof(Component));

            foreach (MethodInfo method in methods)
            {
                var attribute = (BindBridgeEventAttribute)Attribute.GetCustomAttribute(method, typeof(BindBridgeEventAttribute), true);
                if (attribute != null)
                {
                    // Binding.
                    if (attribute.EventName != null && attribute.EventName != string.Empty)
                    {
                        // Attributed methods with a null or empty EventName never reach this
                        // lookup and are ignored without error.
                        EventInfo eventInfo = bindToType.GetEvent(attribute.EventName, eventBindingFlags);
                        if (eventInfo == null)
                        {
                            Debug.LogErrorFormat("BindBridge.BindEvents: Cannot find event \"{0}\" in object \"{1}\" ({2}) to bind method \"{3}\" in object \"{4}\" ({5}), probably wrong event name in attribute [BindBridgeEvent].",
                                attribute.EventName, bindToComponent.name, bindToType.Name, method.Name, component.name, type.Name);
                            return false;
                        }

                        Delegate eventHandlerDelegate = null;
                        try
                        {
                            // The delegate is bound to this component instance; CreateDelegate
                            // throws when the method's signature does not fit the event's handler
                            // type, and that exception is turned into the null check below.
                            eventHandlerDelegate = Delegate.CreateDelegate(eventInfo.EventHandlerType, component, method);
                        }
                        catch (Exception)
                        {
                            // Nothing to do, we handle error by checking if it is null (see below).
                        }
                        if (eventHandlerDelegate == null)
                        {
                            Debug.LogErrorFormat("BindBridge.BindEvents: Failed to create delegate to bind method \"{0}\" in object \"{1}\" ({2}) to event \"{3}\" in object \"{4}\" ({5}), probably incompatible types or wrong event name in attribute [BindBridgeEvent].",
                                method.Name, component.name, type.Name, attribute.EventName, bindToComponent.name, bindToType.Name);
                            return false;
                        }

                        try
                        {
                            // Passing true lets the add accessor be fetched even for a non-public
                            // event; if no accessor comes back, the method is skipped and binding
                            // still counts as successful.
                            MethodInfo addMethod = eventInfo.GetAddMethod(true);
                            if (addMethod != null)
                            {
                                // An exception thrown inside the accessor reaches the catch
                                // wrapped in a TargetInvocationException.
                                addMethod.Invoke(bindToComponent, new object[] { eventHandlerDelegate });
                            }
                        }
                        catch (Exception)
                        {
                            Debug.LogErrorFormat("BindBridge.BindEvents: Failed to add event handler delegate to bind method \"{0}\" in object \"{1}\" ({2}) to event \"{3}\" in object \"{4}\" ({5}), probably incompatible types or wrong event name in attribute [BindBridgeEvent].",
                                method.Name, component.name, type.Name, attribute.EventName, bindToComponent.name, bindToType.Name);
                            return false;
                        }
                    }
                }
            }

            // Reached when every attributed method was bound, or when none existed.
            return true;
        }

        private static void UnbindEvents(Component component, Component bindToComponent)
        {
            Type type = component.GetType();
            Type bindToType = bindToComponent.GetType();

            IEnumerable<MethodInfo> methods = IterateMethodInfoToBase(type, methodBindingFlags,
                typeof(MonoBehaviour), typeof(Component));

            foreach (MethodInfo method in methods)
            {
                var attribute = (BindBridgeEventAttribute)Attribute.GetCustomAttribute(method, typeof(BindBridgeEventAttribute), true);
                if (attribute != null)
                {
                    // Unbinding.
                    if (attribute.EventName != null && attribute.EventName != string.Empty)
                    {
                        EventInfo eventInfo = bindToType.GetEvent(attribute.EventName, eventBindingFlags);
                        if (eventInfo == null)
                        {
                            // Every failure during unbinding moves on to the next method instead
                            // of stopping, so one bad entry does not leave the others attached.
                            continue;
                        }

                        Delegate eventHandlerDelegate = null;
                        try
                        {
                            // A fresh delegate with the same target and method compares equal to
                            // the one added in BindEvents, which is what lets the remove accessor
                            // find and drop it.
                            eventHandlerDelegate = Delegate.CreateDelegate(eventInfo.EventHandlerType, component, method);
                        }
                        catch (Exception)
                        {
                        }

                        if (eventHandlerDelegate == null)
                        {
                            continue;
                        }

                        try
                        {
                            MethodInfo removeMethod = eventInfo.GetRemoveMethod(true);
                            if (removeMethod != null)
                            {
                                removeMethod.Invoke(bindToComponent, new object[] { eventHandlerDelegate });
                            }
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                    }
                }
            }
        }

        private static bool InvokeSubscribeMethod(Component component, Component otherSideComponent)
        {
            Type type = component.GetType();

            IEnumerable<MethodInfo> methods = IterateMethodInfoToBase(type, methodBindingFlags,
                typeof(MonoBehaviour), typeof(Component));

            foreach (MethodInfo method in methods)
            {
                // The first marked method met in the walk is used, so a subclass's method is found
                // before its base's; the break below means at most one runs per component.
                if (Attribute.IsDefined(method, typeof(BindBridgeSubscribeAttribute), true))
                {
                    try
                    {
                        // One parameter receives the partner component and zero parameters take
                        // nothing; any other count matches neither branch, so nothing is called,
                        // yet the loop still stops and reports success.
                        int parameterCount = method.GetParameters().Length;
                        if (parameterCount == 1)
                            method.Invoke(component, new object[] { otherSideComponent });
                        else if (parameterCount == 0)
                            method.Invoke(component, null);
                    }
                    catch (Exception e)
                    {
                        Debug.LogErrorFormat("BindBridge.InvokeSubscribeMethod: Exception while invoking subscription method \"{0}\" in object \"{1}\" ({2}).\n\n{3}",
                            method.Name, component.name, type.Name, e);
                        // A failing subscribe method aborts binding, whereas failures of the
                        // unsubscribe method are only warnings.
                        return false;
                    }
                    break;
                }
            }
            return true;
        }

        private static void InvokeUnsubscribeMethod(Component component, Component otherSideComponent)
        {
            Type type = component.GetType();

            IEnumerable<MethodInfo> methods = IterateMethodInfoToBase(type, methodBindingFlags,
                typeof(MonoBehaviour), typeof(Component));

            foreach (MethodInfo method in methods)
            {
                if (Attribute.IsDefined(method, typeof(BindBridgeUnsubscribeAttribute), true))
                {
                    try
                    {
                        int parameterCount = method.GetParameters().Length;
                        if (parameterCount == 1)
                            method.Invoke(component, new object[] { otherSideComponent });
                        else if (parameterCount == 0)
                            method.Invoke(component, null);
                    }
                    catch (Exception e)
                    {
                        // The exception is logged as a warning and not passed on, so the handler
                        // removal that follows in UnbindBridgeSide still runs.
                        Debug.LogWarningFormat("BindBridge.InvokeSubscribeMethod: Exception while invoking unsubscription method \"{0}\" in object \"{1}\" ({2}).\n\n{3}",
                            method.Name, component.name, type.Name, e);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Lazy iterator: the walk starts at the given type, moves to BaseType after each level,
        /// and ends at null or at the first stop type, which itself is not yielded. Example: for
        /// Door : DoorBase : MonoBehaviour with stops MonoBehaviour and Component, Door's methods
        /// come first, then DoorBase's. With no stop types the walk continues up to object.
        /// </summary>
        private static IEnumerable<MethodInfo> IterateMethodInfoToBase(Type type, BindingFlags bindingFlags, params Type[] stopBaseTypes)
        {
            while (type != null && (stopBaseTypes == null || stopBaseTypes.Length == 0 || !stopBaseTypes.Contains(type)))
            {
                MethodInfo[] methods = type.GetMethods(bindingFlags);
                if (methods != null)
                {
                    foreach (MethodInfo method in methods)
                        yield return method;
                }
                type = type.BaseType;
            }
        }
    }
}
