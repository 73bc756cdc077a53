/*
 * Gives functional tests access to component properties in the test client's property inventory.
 * On construction and on each reload it maps every first-level property set in the inventory to a
 * ComponentIdentifier built from its display name, keyed to the Guid in its path. Component-based
 * overloads turn an identifier plus a path or property id into an inventory path under
 * PropertyInventory/ followed by that Guid, then call the shared contains, get, set or execute
 * method. The overloads that take only a property id use the id's text as the path instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.PropertyBag;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.FunctionalTest.Helpers;

public class FunctionalTestHelper : IDisposable
{
    private FunctionalTestControlClient functionalTestControlClient;
    private IPropertyBag propertyBagInventory;
    /// <summary>
    /// Filled only by ParsePropertyBags; a lookup with an identifier not in this map throws
    /// KeyNotFoundException from the dictionary indexer.
    /// </summary>
    private Dictionary<ComponentIdentifier, Guid> propertyBagInventoryReferences;

    public FunctionalTestHelper(FunctionalTestControlClient functionalTestControlClient)
    {
        this.functionalTestControlClient = functionalTestControlClient;
        PropertyBagInventory = this.functionalTestControlClient.PropertyBag;
        ParsePropertyBags();
    }

    private PropertyPath BuildPropertyPath(ComponentIdentifier componentIdentifier, PropertyPath propertyPath)
    {
        // The component's Guid becomes the root, so a relative path is resolved inside that
        // component's set.
        return new PropertyPath(new PropertyPath("PropertyInventory/" + propertyBagInventoryReferences[componentIdentifier]), propertyPath);
    }

    private PropertyPath BuildPropertyPath<TId>(ComponentIdentifier componentIdentifier, TId propertyId)
    {
        PropertyPath path = new PropertyPath("PropertyInventory/" + propertyBagInventoryReferences[componentIdentifier]);

        return PropertyPath.Create(path, propertyId);
    }

    public bool ContainsProperty(ComponentIdentifier componentIdentifier, PropertyPath propertyPath)
    {
        return ContainsProperty(BuildPropertyPath(componentIdentifier, propertyPath));
    }

    public bool ContainsProperty<TId>(ComponentIdentifier componentIdentifier, TId propertyId)
    {
        return ContainsProperty(BuildPropertyPath(componentIdentifier, propertyId));
    }

    public bool ContainsProperty(PropertyPath propertyPath)
    {
        return propertyBagInventory.Contains(propertyPath);
    }

    protected virtual void Dispose(bool disposing)
    {
    }

    public void ExecuteObject(ComponentIdentifier componentIdentifier, PropertyPath propertyPath)
    {
        ExecuteObject(BuildPropertyPath(componentIdentifier, propertyPath));
    }

    public void ExecuteObject<TId>(ComponentIdentifier componentIdentifier, TId propertyId)
    {
        ExecuteObject(BuildPropertyPath(componentIdentifier, propertyId));
    }

    public void ExecuteObject(PropertyPath propertyPath)
    {
        propertyBagInventory.ExecuteObject(propertyPath);
    }

    public void ExecuteObject<TId>(TId propertyId)
    {
        // Unlike the component overloads, the id's ToString text is used as a path from the
        // inventory root with no component prefix, as in the matching GetValue and SetValue
        // overloads.
        ExecuteObject(new PropertyPath(propertyId.ToString()));
    }

    public ComponentIdentifier GetComponentIdentifier(ComponentType componentType, ComponentCategory componentCategory)
    {
        var numFound = GetComponentTypeCount(componentType, componentCategory);

        // Exactly one match is required here, so the Single call below always finds one element.
        if (numFound < 1)
        {
            throw new InvalidOperationException("No components of specified type found");
        }

        if (numFound > 1)
        {
            throw new InvalidOperationException("Multiple components of specified type found");
        }

        //We know there is only one component with this type so do not have to specify the position
        return propertyBagInventoryReferences.Keys.Where(cid => cid.ComponentType == componentType && cid.ComponentCategory == componentCategory).Single();
    }

    public ComponentIdentifier GetComponentIdentifier(ComponentType componentType, int index, ComponentCategory componentCategory)
    {
        // index is 1-based: with three matches, index 3 selects the last by Location; index 0 or
        // below passes this check but fails at the array access with IndexOutOfRangeException.
        if (GetComponentTypeCount(componentType, componentCategory) < index)
        {
            throw new InvalidOperationException("Specified index greater than number of components of specified type");
        }

        // Ordering by Location gives a repeatable numbering among components of the same type and
        // category.
        var identifier = propertyBagInventoryReferences.Keys
                                                       .Where(cid => cid.ComponentType == componentType && cid.ComponentCategory == componentCategory)
                                                       .OrderBy(cid => cid.Location)
                                                       .ToArray()[index - 1];

        return identifier;
    }

    public int GetComponentTypeCount(ComponentType componentType, ComponentCategory componentCategory)
    {
        return propertyBagInventoryReferences.Keys.Where(cid => cid.ComponentType == componentType && cid.ComponentCategory == componentCategory).Count();
    }

    public T GetValue<T>(ComponentIdentifier componentIdentifier, PropertyPath propertyPath)
    {
        return GetValue<T>(BuildPropertyPath(componentIdentifier, propertyPath));
    }

    public T GetValue<TId, T>(ComponentIdentifier componentIdentifier, TId propertyId)
    {
        return GetValue<T>(BuildPropertyPath(componentIdentifier, propertyId));
    }

    public T GetValue<T>(PropertyPath propertyPath)
    {
        return propertyBagInventory.GetValue<T>(propertyPath);
    }

    public T GetValue<TId, T>(TId propertyId)
    {
        return GetValue<T>(new PropertyPath(propertyId.ToString()));
    }

    private void ParsePropertyBags()
    {
        propertyBagInventoryReferences = new Dictionary<ComponentIdentifier, Guid>();

        //Just use first level children and fetch to get more down the tree
        foreach (var pb in PropertyBagInventory.GetAvailableObjects().Where(b => b.RetrivalType == PropertyObjectStorageType.Set && b.FullPath.ToString().Count(c => c == '/') == 1))
        {
            // Only objects of storage type Set whose full path has exactly one slash are taken, so
            // path[1] is the child segment; it must parse as a Guid or the constructor throws
            // FormatException.
            var path = pb.FullPath.ToString().Split('/');
            var refId = new Guid(path[1]);
            // The display name's part before the first dot gives type and location, split on
            // underscore, and the next part gives the category; for example X_2.Y gives type X,
            // location 2 and category Y, X.Y gives only type X and category Y, and a name with no
            // dot throws IndexOutOfRangeException.
            var properties = pb.DisplayName.Split('.');
            var typeAndLocation = properties[0].Split('_');
            ComponentIdentifier id;
            if (typeAndLocation.Length == 1)
            {
                id = new ComponentIdentifier(typeAndLocation[0], properties[1]);
            }
            else
            {
                id = new ComponentIdentifier(typeAndLocation[0], typeAndLocation[1], properties[1]);
            }

            // Add throws ArgumentException if two sets yield the same identifier.
            propertyBagInventoryReferences.Add(id, refId);
        }
    }

    private IPropertyBag PropertyBagInventory
    {
        get
        {
            return propertyBagInventory;
        }

        set
        {
            propertyBagInventory = value;
        }
    }

    public void ReloadInventoryFromServer()
    {
        // The map is rebuilt after the reload so identifiers resolve against the inventory as it
        // is now.
        functionalTestControlClient.ReloadFromServer();
        ParsePropertyBags();
    }

    public void SetValue<T>(ComponentIdentifier componentIdentifier, PropertyPath propertyPath, T value)
    {
        SetValue(BuildPropertyPath(componentIdentifier, propertyPath), value);
    }

    public void SetValue<TId, T>(ComponentIdentifier componentIdentifier, TId propertyId, T value)
    {
        SetValue(BuildPropertyPath(componentIdentifier, propertyId), value);
    }

    public void SetValue<T>(PropertyPath propertyPath, T value)
    {
        propertyBagInventory.SetValue(propertyPath, value);
    }

    public void SetValue<TId, T>(TId propertyId, T value)
    {
        SetValue(new PropertyPath(propertyId.ToString()), value);
    }

    #region IDisposable Support

    public void Dispose()
    {
        // Dispose(bool) does nothing here; the call lets subclasses release their own resources.
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    #endregion
}
