/*
 * Keeps one memoized result per instance. Each class wraps a factory delegate taking one argument,
 * or four to eight arguments, and returns the value computed for the most recent argument set. It
 * calls the factory again only when some argument differs from the stored one under that
 * position's comparer. GetValue first checks the stored arguments under the instance lock and
 * returns the cached value on a full match; otherwise it takes the lock again, rechecks, and on a
 * mismatch runs the factory, then stores its result and the arguments. Only one entry is kept, so
 * alternating between two argument sets recomputes every time.
 */
using System;
using System.Collections.Generic;

namespace DataContainers
{
    /// <summary>
    /// Same single-entry rules as the four-argument version, with one argument.
    /// </summary>
    public class ArgumentBasedCache<TArg1, TValue>
    {
        /// <summary>
        /// Invoked only inside the second lock in GetValue, so at most one factory call runs at a
        /// time per instance; while it runs, every other caller of this instance waits, even one
        /// whose arguments would match.
        /// </summary>
        private readonly Func<TArg1, TValue> _valueFactory;
        /// <summary>
        /// Decides when a new argument counts as the stored one; a comparer that treats more values
        /// as equal gives more hits, e.g. a case-insensitive string comparer returns the result
        /// computed for "abc" when called with "ABC".
        /// </summary>
        private readonly IEqualityComparer<TArg1> _arg1Comparer;
        
        /// <summary>
        /// Guards every read and write of the stored argument, value and flag; each instance has
        /// its own lock object, so separate caches never block each other.
        /// </summary>
        private readonly object _lock = new();
        
        /// <summary>
        /// Holds default(TArg1) until the first successful factory call, which is why a match
        /// counts only once _isInitialized is true.
        /// </summary>
        private TArg1 _lastArg1;
        private TValue _cachedValue;
        /// <summary>
        /// Separates "nothing cached yet" from "cached for the default argument". With TArg1 = int,
        /// a new cache has _lastArg1 = 0, so without this flag GetValue(0) would match and return
        /// default(TValue) without calling the factory.
        /// </summary>
        private bool _isInitialized;
        
        /// <summary>
        /// Only the factory is required; a comparer left null falls back to the default equality
        /// comparer for its type, which uses the type's own Equals.
        /// </summary>
        public ArgumentBasedCache(
            Func<TArg1, TValue> valueFactory,
            IEqualityComparer<TArg1> arg1Comparer = null)
        {
            // Fails at construction, so a null factory never reaches the locked path in GetValue.
            _valueFactory = valueFactory ?? throw new ArgumentNullException(nameof(valueFactory));
            _arg1Comparer = arg1Comparer ?? EqualityComparer<TArg1>.Default;
        }
        
        /// <summary>
        /// Computes at most once per run of equal arguments. Calls with 1, 1, 2, 1 run the factory
        /// three times: the second call hits, the third replaces 1 with 2, and the fourth no longer
        /// finds 1.
        /// </summary>
        public TValue GetValue(TArg1 newArg1)
        {
            // This lock covers only the if statement below and is released before the second lock
            // is taken, so another thread can change the stored state in between.
            lock (_lock)
            if (_isInitialized && 
                _arg1Comparer.Equals(_lastArg1, newArg1))
            {
                // Read while holding the lock, so the value always belongs to the argument just
                // compared.
                return _cachedValue;
            }
            
            // Reached on a mismatch; another thread may have stored this very argument while the
            // lock was free, so the condition is tested again before computing.
            lock (_lock)
            {
                // When the recheck now matches, the factory is skipped and the value stored by the
                // other thread is returned.
                if (!_isInitialized || 
                    !_arg1Comparer.Equals(_lastArg1, newArg1))
                {
                    // The factory runs before any field changes; if it throws, the exception
                    // leaves GetValue, the lock is released, and the previous argument, value and
                    // flag stay as they were, so the next call retries.
                    _cachedValue = _valueFactory(newArg1);
                    
                    _lastArg1 = newArg1;
                    
                    // Set after the value and argument; once true, it stays true for the life of
                    // the instance.
                    _isInitialized = true;
                }
                
                // Returns the field, so both outcomes of the recheck, a fresh computation or a
                // match found, yield the value currently cached.
                return _cachedValue;
            }
        }
    }
    
    /// <summary>
    /// A hit needs all four arguments to match their stored counterparts, each under its own
    /// comparer; one differing argument is enough to recompute and replace the whole entry.
    /// </summary>
    public class ArgumentBasedCache<TArg1, TArg2, TArg3, TArg4, TValue>
    {
        /// <summary>
        /// Receives the arguments in the same order GetValue takes them.
        /// </summary>
        private readonly Func<TArg1, TArg2, TArg3, TArg4, TValue> _valueFactory;
        /// <summary>
        /// Comparers are per position: _arg2Comparer only ever compares TArg2 values, so a custom
        /// comparer for one argument leaves the others on default equality.
        /// </summary>
        private readonly IEqualityComparer<TArg1> _arg1Comparer;
        private readonly IEqualityComparer<TArg2> _arg2Comparer;
        private readonly IEqualityComparer<TArg3> _arg3Comparer;
        private readonly IEqualityComparer<TArg4> _arg4Comparer;
        
        private readonly object _lock = new();
        
        /// <summary>
        /// The stored arguments start as their type defaults and are meaningful only once
        /// _isInitialized is true.
        /// </summary>
        private TArg1 _lastArg1;
        private TArg2 _lastArg2;
        private TArg3 _lastArg3;
        private TArg4 _lastArg4;
        private TValue _cachedValue;
        private bool _isInitialized;
        
        /// <summary>
        /// Any subset of comparers may be given; the rest default, so named arguments can set just
        /// one, such as arg3Comparer.
        /// </summary>
        public ArgumentBasedCache(
            Func<TArg1, TArg2, TArg3, TArg4, TValue> valueFactory,
            IEqualityComparer<TArg1> arg1Comparer = null,
            IEqualityComparer<TArg2> arg2Comparer = null,
            IEqualityComparer<TArg3> arg3Comparer = null,
            IEqualityComparer<TArg4> arg4Comparer = null)
        {
            // A null factory throws here, before any comparer is resolved.
            _valueFactory = valueFactory ?? throw new ArgumentNullException(nameof(valueFactory));
            _arg1Comparer = arg1Comparer ?? EqualityComparer<TArg1>.Default;
            _arg2Comparer = arg2Comparer ?? EqualityComparer<TArg2>.Default;
            _arg3Comparer = arg3Comparer ?? EqualityComparer<TArg3>.Default;
            _arg4Comparer = arg4Comparer ?? EqualityComparer<TArg4>.Default;
        }
        
        /// <summary>
        /// Calls (1, "a", true, 2.0) then (1, "a", true, 2.0) hit; (1, "a", false, 2.0) recomputes
        /// and replaces all four, so returning to the first set recomputes again.
        /// </summary>
        public TValue GetValue(TArg1 newArg1, TArg2 newArg2, TArg3 newArg3, TArg4 newArg4)
        {
            // Check if we need to update the cached value
            lock (_lock)
            if (_isInitialized && 
                _arg1Comparer.Equals(_lastArg1, newArg1) && 
                _arg2Comparer.Equals(_lastArg2, newArg2) && 
                _arg3Comparer.Equals(_lastArg3, newArg3) && 
                _arg4Comparer.Equals(_lastArg4, newArg4))
            {
                // The && chain stops at the first mismatch, so comparers after a differing
                // argument are not called.
                return _cachedValue;
            }
            
            // Another check to make sure we don't have multiple threads updating the cache
            // at the same time, but still checking if the arguments are the same
            lock (_lock)
            {
                // The || chain enters the recompute branch at the first differing argument or
                // while nothing is cached yet.
                if (!_isInitialized || 
                    !_arg1Comparer.Equals(_lastArg1, newArg1) || 
                    !_arg2Comparer.Equals(_lastArg2, newArg2) || 
                    !_arg3Comparer.Equals(_lastArg3, newArg3) || 
                    !_arg4Comparer.Equals(_lastArg4, newArg4))
                {
                    // Runs while holding the lock; if it throws, the old four arguments and value
                    // remain stored.
                    _cachedValue = _valueFactory(newArg1, newArg2, newArg3, newArg4);
                    
                    // All four are replaced together, so the stored set always comes from a single
                    // call, never a mix of two.
                    _lastArg1 = newArg1;
                    _lastArg2 = newArg2;
                    _lastArg3 = newArg3;
                    _lastArg4 = newArg4;
                    
                    // Stays true from here on; later calls only decide whether the arguments still
                    // match.
                    _isInitialized = true;
                }
                
                // Either freshly computed for these arguments or stored for equal ones by another
                // thread before this recheck.
                return _cachedValue;
            }
        }
    }
    
    /// <summary>
    /// Same single-entry, two-step locked lookup as the four-argument class, with a fifth argument
    /// and comparer added.
    /// </summary>
    public class ArgumentBasedCache<TArg1, TArg2, TArg3, TArg4, TArg5, TValue>
    {
        /// <summary>
        /// Called only when at least one of the five arguments differs or nothing is cached.
        /// </summary>
        private readonly Func<TArg1, TArg2, TArg3, TArg4, TArg5, TValue> _valueFactory;
        private readonly IEqualityComparer<TArg1> _arg1Comparer;
        private readonly IEqualityComparer<TArg2> _arg2Comparer;
        private readonly IEqualityComparer<TArg3> _arg3Comparer;
        private readonly IEqualityComparer<TArg4> _arg4Comparer;
        private readonly IEqualityComparer<TArg5> _arg5Comparer;
        
        /// <summary>
        /// Used by both the quick check and the recheck in GetValue.
        /// </summary>
        private readonly object _lock = new();
        
        private TArg1 _lastArg1;
        private TArg2 _lastArg2;
        private TArg3 _lastArg3;
        private TArg4 _lastArg4;
        private TArg5 _lastArg5;
        private TValue _cachedValue;
        /// <summary>
        /// Prevents five default-valued arguments from matching the empty initial state.
        /// </summary>
        private bool _isInitialized;
        
        public ArgumentBasedCache(
            Func<TArg1, TArg2, TArg3, TArg4, TArg5, TValue> valueFactory,
            IEqualityComparer<TArg1> arg1Comparer = null,
            IEqualityComparer<TArg2> arg2Comparer = null,
            IEqualityComparer<TArg3> arg3Comparer = null,
            IEqualityComparer<TArg4> arg4Comparer = null,
            IEqualityComparer<TArg5> arg5Comparer = null)
        {
            // Each of the five comparers defaults independently when null.
            _valueFactory = valueFactory ?? throw new ArgumentNullException(nameof(valueFactory));
            _arg1Comparer = arg1Comparer ?? EqualityComparer<TArg1>.Default;
            _arg2Comparer = arg2Comparer ?? EqualityComparer<TArg2>.Default;
            _arg3Comparer = arg3Comparer ?? EqualityComparer<TArg3>.Default;
            _arg4Comparer = arg4Comparer ?? EqualityComparer<TArg4>.Default;
            _arg5Comparer = arg5Comparer ?? EqualityComparer<TArg5>.Default;
        }
        
        public TValue GetValue(TArg1 newArg1, TArg2 newArg2, TArg3 newArg3, TArg4 newArg4, TArg5 newArg5)
        {
            // Returns at once, under the lock, only if every stored argument matches; any mismatch
            // falls through to the locked recheck.
            lock (_lock)
            if (_isInitialized && 
                _arg1Comparer.Equals(_lastArg1, newArg1) && 
                _arg2Comparer.Equals(_lastArg2, newArg2) && 
                _arg3Comparer.Equals(_lastArg3, newArg3) && 
                _arg4Comparer.Equals(_lastArg4, newArg4) && 
                _arg5Comparer.Equals(_lastArg5, newArg5))
            {
                return _cachedValue;
            }
            
            // A waiting thread may find here the entry another thread just stored for the same
            // five arguments and reuse it.
            lock (_lock)
            {
                if (!_isInitialized || 
                    !_arg1Comparer.Equals(_lastArg1, newArg1) || 
                    !_arg2Comparer.Equals(_lastArg2, newArg2) || 
                    !_arg3Comparer.Equals(_lastArg3, newArg3) || 
                    !_arg4Comparer.Equals(_lastArg4, newArg4) || 
                    !_arg5Comparer.Equals(_lastArg5, newArg5))
                {
                    // A throw here leaves the previous five arguments, value and flag unchanged.
                    _cachedValue = _valueFactory(newArg1, newArg2, newArg3, newArg4, newArg5);
                    
                    // Stored only after the factory returns, so a failed call never records its
                    // arguments.
                    _lastArg1 = newArg1;
                    _lastArg2 = newArg2;
                    _lastArg3 = newArg3;
                    _lastArg4 = newArg4;
                    _lastArg5 = newArg5;
                    
                    _isInitialized = true;
                }
                
                // The cached value is returned whether or not this call ran the factory.
                return _cachedValue;
            }
        }
    }
    
    /// <summary>
    /// Six-argument version; a hit again needs every argument equal under its own comparer.
    /// </summary>
    public class ArgumentBasedCache<TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TValue>
    {
        /// <summary>
        /// Receives the six arguments in GetValue order; its result becomes _cachedValue.
        /// </summary>
        private readonly Func<TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TValue> _valueFactory;
        private readonly IEqualityComparer<TArg1> _arg1Comparer;
        private readonly IEqualityComparer<TArg2> _arg2Comparer;
        private readonly IEqualityComparer<TArg3> _arg3Comparer;
        private readonly IEqualityComparer<TArg4> _arg4Comparer;
        private readonly IEqualityComparer<TArg5> _arg5Comparer;
        private readonly IEqualityComparer<TArg6> _arg6Comparer;
        
        private readonly object _lock = new();
        
        private TArg1 _lastArg1;
        private TArg2 _lastArg2;
        private TArg3 _lastArg3;
        private TArg4 _lastArg4;
        private TArg5 _lastArg5;
        private TArg6 _lastArg6;
        private TValue _cachedValue;
        /// <summary>
        /// Stays false if every factory call so far has thrown.
        /// </summary>
        private bool _isInitialized;
        
        public ArgumentBasedCache(
            Func<TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TValue> valueFactory,
            IEqualityComparer<TArg1> arg1Comparer = null,
            IEqualityComparer<TArg2> arg2Comparer = null,
            IEqualityComparer<TArg3> arg3Comparer = null,
            IEqualityComparer<TArg4> arg4Comparer = null,
            IEqualityComparer<TArg5> arg5Comparer = null,
            IEqualityComparer<TArg6> arg6Comparer = null)
        {
            // Null factory rejected up front; comparers default one by one below.
            _valueFactory = valueFactory ?? throw new ArgumentNullException(nameof(valueFactory));
            _arg1Comparer = arg1Comparer ?? EqualityComparer<TArg1>.Default;
            _arg2Comparer = arg2Comparer ?? EqualityComparer<TArg2>.Default;
            _arg3Comparer = arg3Comparer ?? EqualityComparer<TArg3>.Default;
            _arg4Comparer = arg4Comparer ?? EqualityComparer<TArg4>.Default;
            _arg5Comparer = arg5Comparer ?? EqualityComparer<TArg5>.Default;
            _arg6Comparer = arg6Comparer ?? EqualityComparer<TArg6>.Default;
        }
        
        /// <summary>
        /// Only one argument set is remembered, so any change in any of the six positions costs a
        /// factory call.
        /// </summary>
        public TValue GetValue(TArg1 newArg1, TArg2 newArg2, TArg3 newArg3, TArg4 newArg4, TArg5 newArg5, TArg6 newArg6)
        {
            // Covers only the following if; the lock is free again before the block below.
            lock (_lock)
            if (_isInitialized && 
                _arg1Comparer.Equals(_lastArg1, newArg1) && 
                _arg2Comparer.Equals(_lastArg2, newArg2) && 
                _arg3Comparer.Equals(_lastArg3, newArg3) && 
                _arg4Comparer.Equals(_lastArg4, newArg4) && 
                _arg5Comparer.Equals(_lastArg5, newArg5) && 
                _arg6Comparer.Equals(_lastArg6, newArg6))
            {
                return _cachedValue;
            }
            
            // Rechecks, because the state read above may have been replaced in the meantime.
            lock (_lock)
            {
                if (!_isInitialized || 
                    !_arg1Comparer.Equals(_lastArg1, newArg1) || 
                    !_arg2Comparer.Equals(_lastArg2, newArg2) || 
                    !_arg3Comparer.Equals(_lastArg3, newArg3) || 
                    !_arg4Comparer.Equals(_lastArg4, newArg4) || 
                    !_arg5Comparer.Equals(_lastArg5, newArg5) || 
                    !_arg6Comparer.Equals(_lastArg6, newArg6))
                {
                    // Blocks other callers of this instance until it returns or throws.
                    _cachedValue = _valueFactory(newArg1, newArg2, newArg3, newArg4, newArg5, newArg6);
                    
                    // The six stored arguments are written together after the value.
                    _lastArg1 = newArg1;
                    _lastArg2 = newArg2;
                    _lastArg3 = newArg3;
                    _lastArg4 = newArg4;
                    _lastArg5 = newArg5;
                    _lastArg6 = newArg6;
                    
                    _isInitialized = true;
                }
                
                // Same field on both paths of the recheck.
                return _cachedValue;
            }
        }
    }
    
    /// <summary>
    /// Seven-argument version with the same rules: one entry, per-position comparers, factory run
    /// under the lock.
    /// </summary>
    public class ArgumentBasedCache<TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TArg7, TValue>
    {
        private readonly Func<TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TArg7, TValue> _valueFactory;
        private readonly IEqualityComparer<TArg1> _arg1Comparer;
        private readonly IEqualityComparer<TArg2> _arg2Comparer;
        private readonly IEqualityComparer<TArg3> _arg3Comparer;
        private readonly IEqualityComparer<TArg4> _arg4Comparer;
        private readonly IEqualityComparer<TArg5> _arg5Comparer;
        private readonly IEqualityComparer<TArg6> _arg6Comparer;
        private readonly IEqualityComparer<TArg7> _arg7Comparer;
        
        private readonly object _lock = new();
        
        private TArg1 _lastArg1;
        private TArg2 _lastArg2;
        private TArg3 _lastArg3;
        private TArg4 _lastArg4;
        private TArg5 _lastArg5;
        private TArg6 _lastArg6;
        private TArg7 _lastArg7;
        private TValue _cachedValue;
        /// <summary>
        /// Gate for every match; the stored arguments count only once it is true.
        /// </summary>
        private bool _isInitialized;
        
        public ArgumentBasedCache(
            Func<TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TArg7, TValue> valueFactory,
            IEqualityComparer<TArg1> arg1Comparer = null,
            IEqualityComparer<TArg2> arg2Comparer = null,
            IEqualityComparer<TArg3> arg3Comparer = null,
            IEqualityComparer<TArg4> arg4Comparer = null,
            IEqualityComparer<TArg5> arg5Comparer = null,
            IEqualityComparer<TArg6> arg6Comparer = null,
            IEqualityComparer<TArg7> arg7Comparer = null)
        {
            // Construction fails on a null factory.
            _valueFactory = valueFactory ?? throw new ArgumentNullException(nameof(valueFactory));
            _arg1Comparer = arg1Comparer ?? EqualityComparer<TArg1>.Default;
            _arg2Comparer = arg2Comparer ?? EqualityComparer<TArg2>.Default;
            _arg3Comparer = arg3Comparer ?? EqualityComparer<TArg3>.Default;
            _arg4Comparer = arg4Comparer ?? EqualityComparer<TArg4>.Default;
            _arg5Comparer = arg5Comparer ?? EqualityComparer<TArg5>.Default;
            _arg6Comparer = arg6Comparer ?? EqualityComparer<TArg6>.Default;
            _arg7Comparer = arg7Comparer ?? EqualityComparer<TArg7>.Default;
        }
        
        /// <summary>
        /// Returns the cached value only if all seven arguments match; otherwise recomputes and
        /// replaces the entry.
        /// </summary>
        public TValue GetValue(TArg1 newArg1, TArg2 newArg2, TArg3 newArg3, TArg4 newArg4, TArg5 newArg5, TArg6 newArg6, TArg7 newArg7)
        {
            lock (_lock)
            if (_isInitialized && 
                _arg1Comparer.Equals(_lastArg1, newArg1) && 
                _arg2Comparer.Equals(_lastArg2, newArg2) && 
                _arg3Comparer.Equals(_lastArg3, newArg3) && 
                _arg4Comparer.Equals(_lastArg4, newArg4) && 
                _arg5Comparer.Equals(_lastArg5, newArg5) && 
                _arg6Comparer.Equals(_lastArg6, newArg6) && 
                _arg7Comparer.Equals(_lastArg7, newArg7))
            {
                return _cachedValue;
            }
            
            // Second pass under the lock; a thread that waited here can find the entry it needs
            // already stored.
            lock (_lock)
            {
                if (!_isInitialized || 
                    !_arg1Comparer.Equals(_lastArg1, newArg1) || 
                    !_arg2Comparer.Equals(_lastArg2, newArg2) || 
                    !_arg3Comparer.Equals(_lastArg3, newArg3) || 
                    !_arg4Comparer.Equals(_lastArg4, newArg4) || 
                    !_arg5Comparer.Equals(_lastArg5, newArg5) || 
                    !_arg6Comparer.Equals(_lastArg6, newArg6) || 
                    !_arg7Comparer.Equals(_lastArg7, newArg7))
                {
                    // If this throws, the earlier seven arguments and value stay cached.
                    _cachedValue = _valueFactory(newArg1, newArg2, newArg3, newArg4, newArg5, newArg6, newArg7);
                    
                    _lastArg1 = newArg1;
                    _lastArg2 = newArg2;
                    _lastArg3 = newArg3;
                    _lastArg4 = newArg4;
                    _lastArg5 = newArg5;
                    _lastArg6 = newArg6;
                    _lastArg7 = newArg7;
                    
                    // Written last, after the value and all seven arguments.
                    _isInitialized = true;
                }
                
                return _cachedValue;
            }
        }
    }
    
    /// <summary>
    /// Eight-argument version, the widest here, following the same lookup and replace steps.
    /// </summary>
    public class ArgumentBasedCache<TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TArg7, TArg8, TValue>
    {
        private readonly Func<TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TArg7, TArg8, TValue> _valueFactory;
        private readonly IEqualityComparer<TArg1> _arg1Comparer;
        private readonly IEqualityComparer<TArg2> _arg2Comparer;
        private readonly IEqualityComparer<TArg3> _arg3Comparer;
        private readonly IEqualityComparer<TArg4> _arg4Comparer;
        private readonly IEqualityComparer<TArg5> _arg5Comparer;
        private readonly IEqualityComparer<TArg6> _arg6Comparer;
        private readonly IEqualityComparer<TArg7> _arg7Comparer;
        private readonly IEqualityComparer<TArg8> _arg8Comparer;
        
        private readonly object _lock = new();
        
        private TArg1 _lastArg1;
        private TArg2 _lastArg2;
        private TArg3 _lastArg3;
        private TArg4 _lastArg4;
        private TArg5 _lastArg5;
        private TArg6 _lastArg6;
        private TArg7 _lastArg7;
        private TArg8 _lastArg8;
        private TValue _cachedValue;
        /// <summary>
        /// False until the first factory call completes.
        /// </summary>
        private bool _isInitialized;
        
        public ArgumentBasedCache(
            Func<TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TArg7, TArg8, TValue> valueFactory,
            IEqualityComparer<TArg1> arg1Comparer = null,
            IEqualityComparer<TArg2> arg2Comparer = null,
            IEqualityComparer<TArg3> arg3Comparer = null,
            IEqualityComparer<TArg4> arg4Comparer = null,
            IEqualityComparer<TArg5> arg5Comparer = null,
            IEqualityComparer<TArg6> arg6Comparer = null,
            IEqualityComparer<TArg7> arg7Comparer = null,
            IEqualityComparer<TArg8> arg8Comparer = null)
        {
            // Throws for a null factory; comparers fall back to their defaults.
            _valueFactory = valueFactory ?? throw new ArgumentNullException(nameof(valueFactory));
            _arg1Comparer = arg1Comparer ?? EqualityComparer<TArg1>.Default;
            _arg2Comparer = arg2Comparer ?? EqualityComparer<TArg2>.Default;
            _arg3Comparer = arg3Comparer ?? EqualityComparer<TArg3>.Default;
            _arg4Comparer = arg4Comparer ?? EqualityComparer<TArg4>.Default;
            _arg5Comparer = arg5Comparer ?? EqualityComparer<TArg5>.Default;
            _arg6Comparer = arg6Comparer ?? EqualityComparer<TArg6>.Default;
            _arg7Comparer = arg7Comparer ?? EqualityComparer<TArg7>.Default;
            _arg8Comparer = arg8Comparer ?? EqualityComparer<TArg8>.Default;
        }
        
        /// <summary>
        /// One stored entry for all eight arguments; a single differing argument forces a factory
        /// call.
        /// </summary>
        public TValue GetValue(TArg1 newArg1, TArg2 newArg2, TArg3 newArg3, TArg4 newArg4, TArg5 newArg5, TArg6 newArg6, TArg7 newArg7, TArg8 newArg8)
        {
            // The lock spans only this if statement.
            lock (_lock)
            if (_isInitialized && 
                _arg1Comparer.Equals(_lastArg1, newArg1) && 
                _arg2Comparer.Equals(_lastArg2, newArg2) && 
                _arg3Comparer.Equals(_lastArg3, newArg3) && 
                _arg4Comparer.Equals(_lastArg4, newArg4) && 
                _arg5Comparer.Equals(_lastArg5, newArg5) && 
                _arg6Comparer.Equals(_lastArg6, newArg6) && 
                _arg7Comparer.Equals(_lastArg7, newArg7) && 
                _arg8Comparer.Equals(_lastArg8, newArg8))
            {
                return _cachedValue;
            }
            
            // Rechecks after reacquiring, so two threads with the same new arguments compute only
            // once.
            lock (_lock)
            {
                if (!_isInitialized || 
                    !_arg1Comparer.Equals(_lastArg1, newArg1) || 
                    !_arg2Comparer.Equals(_lastArg2, newArg2) || 
                    !_arg3Comparer.Equals(_lastArg3, newArg3) || 
                    !_arg4Comparer.Equals(_lastArg4, newArg4) || 
                    !_arg5Comparer.Equals(_lastArg5, newArg5) || 
                    !_arg6Comparer.Equals(_lastArg6, newArg6) || 
                    !_arg7Comparer.Equals(_lastArg7, newArg7) || 
                    !_arg8Comparer.Equals(_lastArg8, newArg8))
                {
                    // Runs with the lock held; on a throw the previous entry is left intact.
                    _cachedValue = _valueFactory(newArg1, newArg2, newArg3, newArg4, newArg5, newArg6, newArg7, newArg8);
                    
                    _lastArg1 = newArg1;
                    _lastArg2 = newArg2;
                    _lastArg3 = newArg3;
                    _lastArg4 = newArg4;
                    _lastArg5 = newArg5;
                    _lastArg6 = newArg6;
                    _lastArg7 = newArg7;
                    // Last of the eight stored arguments, written together with the others.
                    _lastArg8 = newArg8;
                    
                    _isInitialized = true;
                }
                
                // Returns whatever is cached once the recheck or recomputation is done.
                return _cachedValue;
            }
        }
    }
}
