/*
 * Declares loading, saving and transforming of settings objects with parameterless constructors.
 */
namespace Hub.Common;

using System;

public interface ISettingsReader {
    T Load<T>() where T : class, new();

    void Save<T>(T obj) where T : class, new();

    void Modify<T>(Func<T, T> modifyFunc) where T : class, new();
}
