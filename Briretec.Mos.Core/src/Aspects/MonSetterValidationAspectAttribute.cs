/*
 * Validates a property's incoming value before its setter body runs. At build time the aspect
 * finds the property that owns the intercepted setter. At runtime it builds one validator for each
 * validation attribute on that property, then runs them against the setter argument on every
 * entry. Instances that implement IMonValidationMetaProvider choose immediate or deferred checking
 * and get a reentrancy flag, which OnExit clears by matching the method execution tag. Any
 * validator failure is rethrown as MonValidationException.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core.Validation;
using PostSharp.Aspects;
using PostSharp.Aspects.Dependencies;
using PostSharp.Reflection;
using PostSharp.Serialization;

#endregion

namespace Briretec.Mos.Core.Aspects
{
    /// <summary>Defines an aspect for property setters. Enforces the validation attributes marked on the property.</summary>
    [PSerializable]
    public sealed class MonSetterValidationAspectAttribute : OnMethodBoundaryAspect
    {
        /// <summary>
        /// Marker put in MethodExecutionTag. It lets OnExit tell a call that set the in-progress
        /// flag from a nested call that returned early.
        /// </summary>
        private static readonly object AspectTag = new object();

        /// <summary>
        /// Set in CompileTimeValidate and read again in RuntimeInitialize and OnEntry.
        /// </summary>
        private PropertyInfo _targetProperty;
        /// <summary>
        /// Stays null when the property has no validation attributes, and OnEntry uses that null to
        /// skip all work.
        /// </summary>
        private List<Tuple<MonPropertyValidatorBase, MonPropertyValidationAttribute>> _validators;
        
        #region Overrides

        #region public bool CompileTimeValidate(MethodBase method) method

        public override bool CompileTimeValidate(MethodBase method)
        {
            if (method.DeclaringType == null)
            {
                return false;
            }

            // Matches by reference against each property's setter. GetSetMethod() without
            // arguments returns only public setters, so a setter that is not public finds no
            // property and the aspect is not applied.
            _targetProperty = method.DeclaringType.GetProperties().FirstOrDefault(prop => prop.GetSetMethod() == method);
            if (_targetProperty == null)
            {
                return false;
            }

            return base.CompileTimeValidate(method);
        }

        #endregion

        #region public override void RuntimeInitialize(MethodBase method)

        public override void RuntimeInitialize(MethodBase method)
        {
            base.RuntimeInitialize(method);

            var validationAttributes = _targetProperty.DeclaringType.GetPropertyAttributesEx<MonPropertyValidationAttribute>(_targetProperty.Name, true);

            foreach (var rule in validationAttributes)
            {
                // Created lazily, so a property with zero validation attributes keeps _validators
                // null.
                _validators = _validators ?? new List<Tuple<MonPropertyValidatorBase, MonPropertyValidationAttribute>>();
                var validator = rule.CreateValidatorInstance();
                _validators.Add(new Tuple<MonPropertyValidatorBase, MonPropertyValidationAttribute>(validator, rule));
            } 
        }

        #endregion

        #region public override void OnEntry(MethodExecutionArgs args)

        /// <summary>
        /// Method executed before the body of methods to which this aspect is applied.
        /// </summary>
        /// <param name="args">Method execution context.</param>
        /// 
        public override void OnEntry(MethodExecutionArgs args)
        {
            base.OnEntry(args);

            if (_validators == null)
            {
                return;
            }

            // A property setter has exactly one argument, the value being assigned.
            var newValue = args.Arguments[0];
            var instance = args.Instance;
            var validationMetaProvider = instance as IMonValidationMetaProvider;

            if (validationMetaProvider != null)
            {
                // Reentrancy guard: if a validator assigns a property on the same instance, that
                // nested setter skips validation instead of recursing.
                if (validationMetaProvider.ValidationInProgress)
                {
                    return;
                }

                validationMetaProvider.ValidationInProgress = true;
                // Tagging this call is what later lets OnExit reset the flag for it alone.
                args.MethodExecutionTag = AspectTag;

                _validators.ForEach(tuple =>
                {
                    try
                    {
                        // Immediately checks now. Deferred only queues the validator with the
                        // value and property for later. Any other mode value does nothing.
                        switch (validationMetaProvider.ValidationMode)
                        {
                            case MonValidationMode.Immediately:
                                tuple.Item1.ValidateValue(args.Instance, newValue);
                                break;
                            case MonValidationMode.Deferred:
                                var deferredTuple = new MonDeferValidationTuple(tuple.Item1, validationMetaProvider, newValue, _targetProperty);
                                validationMetaProvider.DeferValidators.Add(deferredTuple);
                                break;
                        }
                    }
                    catch (Exception e)
                    {
                        // Cleared before rethrowing so a failed validation does not leave the
                        // instance stuck with validation marked as in progress.
                        validationMetaProvider.ValidationInProgress = false;
                        throw new MonValidationException(tuple.Item1, newValue, e.Message, e, _targetProperty, args.Instance);
                    }
                });

                return;
            }
            
            // Instances without IMonValidationMetaProvider are always validated immediately, with
            // no reentrancy guard and no deferral.
            _validators.ForEach(tuple =>
            {
                try
                {
                    tuple.Item1.ValidateValue(args.Instance, newValue);
                }
                catch (Exception e)
                {
                    throw new MonValidationException(tuple.Item1, newValue, e.Message, e, _targetProperty, args.Instance);
                }
            });
        }

        #endregion

        #region public override void OnExit(MethodExecutionArgs args)

        /// <summary>
        /// Method executed after the body of methods to which this aspect is applied,
        /// even when the method exists with an exception (fault semantics).
        /// </summary>
        /// <param name="args">Method execution context.</param>
        public override void OnExit(MethodExecutionArgs args)
        {
            // A nested call that returned early never set the tag, so it leaves alone the flag
            // owned by the outer call.
            if (args.MethodExecutionTag == AspectTag)
            {
                ((IMonValidationMetaProvider)args.Instance).ValidationInProgress = false;
            }
            base.OnExit(args);
        } 
        #endregion

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="MonSetterValidationAspectAttribute"/> class.
        /// </summary>
        public MonSetterValidationAspectAttribute()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MonSetterValidationAspectAttribute"/> class for serialization purposes.
        /// </summary>
        /// <param name="context">The context.</param>
        protected MonSetterValidationAspectAttribute(PortableFormatterConstructorContext context)
        { 
        }
    }
}
