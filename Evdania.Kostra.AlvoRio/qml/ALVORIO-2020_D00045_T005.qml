<qgis>
<renderer-v2 type="graduatedSymbol" attr="hN">
<ranges><range lower="18.0" upper="19.2" symbol="0"/><range lower="19.2" upper="20.4" symbol="1"/><range lower="20.4" upper="21.6" symbol="2"/><range lower="21.6" upper="22.8" symbol="3"/><range lower="22.8" upper="24.0" symbol="4"/></ranges>
<symbols><symbol name="0"><layer><prop k="color" v="255,255,204,255"/></layer></symbol><symbol name="1"><layer><prop k="color" v="161,218,180,255"/></layer></symbol><symbol name="2"><layer><prop k="color" v="65,182,196,255"/></layer></symbol><symbol name="3"><layer><prop k="color" v="44,127,184,255"/></layer></symbol><symbol name="4"><layer><prop k="color" v="37,52,148,255"/></layer></symbol></symbols>
</renderer-v2>
</qgis>
