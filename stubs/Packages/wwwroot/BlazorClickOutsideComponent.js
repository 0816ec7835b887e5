// Stands in for the script of the BlazorClickOutsideComponent package: tells .NET about clicks outside an element.
export function listen(element, dotNet) {
    const onClick = e => { if (!element.contains(e.target)) dotNet.invokeMethodAsync('ClickedOutside'); };
    document.addEventListener('click', onClick);
    return { dispose: () => document.removeEventListener('click', onClick) };
}
